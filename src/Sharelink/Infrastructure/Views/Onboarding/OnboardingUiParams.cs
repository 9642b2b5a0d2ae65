/*
 * Holds the title and subtitle font sizes for onboarding screens as a mutable value type.
 */
using Sharelink.Plugin;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Onboarding
{
    public struct OnboardingUiParams
    {
        double _titleFontSize;
        double _subtitleFontSize;

        /// <summary>
        /// The defaults 30 and 22.5 apply only when this constructor is called; new
        /// OnboardingUiParams() with no arguments leaves both fields at zero.
        /// </summary>
        public OnboardingUiParams(
            double titleFontSize = 30,
            double subtitleFontSize = 22.5)
        {
            _titleFontSize = titleFontSize;
            _subtitleFontSize = subtitleFontSize;
        }

        public double TitleFontSize
        {
            get => _titleFontSize;
            set => _titleFontSize = value;
        }

        public double SubtitleFontSize
        {
            get => _subtitleFontSize;
            set => _subtitleFontSize = value;
        }
    }
}
