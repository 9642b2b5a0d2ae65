/*
 * Fills in LicensePageBase's title and body hooks; layout, header and back navigation all come
 * from the base, and the body text is loaded by file name through GetFileContents.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageDeviceInformationPlugin : LicensePageBase
    {
        public LicensePageDeviceInformationPlugin(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Device Information Plugin for Xamarin and Windows\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageDeviceInformationPlugin.txt");
        }
    }
}
