/*
 * BoxView that only stores gradient, border and corner settings as bindable properties; nothing in
 * the class draws them. HighlightBoxView, and through it ContentSelectorView, inherit these
 * properties.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class GradientBoxView : BoxView
    {
        /// <summary>
        /// The default is null, so code that reads GradientSteps must handle a missing array as
        /// well as an array of any length.
        /// </summary>
        public static readonly BindableProperty GradientStepsProperty = BindableProperty.Create(nameof(GradientSteps), typeof(Color[]), typeof(GradientBoxView), null);
        /// <summary>
        /// The border defaults to white and 2 units wide, with a corner radius of 2.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(GradientBoxView), Color.White);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(GradientBoxView), 2.0);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(GradientBoxView), 2.0);

        public GradientBoxView()
        {
        }

        public Color[] GradientSteps
        {
            get => (Color[]) GetValue(GradientStepsProperty);
            set => SetValue(GradientStepsProperty, value);
        }

        public Color BorderColor
        {
            get => (Color) GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderWidth
        {
            get => (double) GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public double CornerRadius
        {
            get => (double) GetValue(CornerRadiusProperty); 
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
