/*
 * Supplies the heading and license body used by LicensePageBase's BottomView getter; the body
 * comes from CrossUtility.Current.GetFileContents using the file named after the class.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageSettingsPlugin : LicensePageBase
    {
        public LicensePageSettingsPlugin(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Settings Plugin for Xamarin And Windows\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageSettingsPlugin.txt");
        }
    }
}
