/*
 * Gives LicensePageBase its two strings: a constant heading ending in two newlines for spacing,
 * and body text fetched by file name through CrossUtility.Current.GetFileContents.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageCarouselView : LicensePageBase
    {
        public LicensePageCarouselView(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "CarouselView control for Xamarin Forms\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageCarouselView.txt");
        }
    }
}
