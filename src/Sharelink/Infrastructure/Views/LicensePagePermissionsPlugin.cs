/*
 * Implements LicensePageBase's heading and body hooks; the body text is read through
 * CrossUtility.Current.GetFileContents from the text file sharing the class name, and the base
 * lays both out.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePagePermissionsPlugin : LicensePageBase
    {
        public LicensePagePermissionsPlugin(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Permissions Plugin for Xamarin\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePagePermissionsPlugin.txt");
        }
    }
}
