/*
 * Gives LicensePageBase a constant heading and body text loaded through
 * CrossUtility.Current.GetFileContents; the base places them in a white scrolling panel beneath
 * the LICENSE header.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePagePopupPagePlugin : LicensePageBase
    {
        public LicensePagePopupPagePlugin(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Popup Page Plugin for Xamarin Forms\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePagePopupPagePlugin.txt");
        }
    }
}
