/*
 * Implements only the two hooks: the heading is a constant with two trailing newlines, and the
 * body comes from GetFileContents using the file named after the class.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageConnectivityPlugin : LicensePageBase
    {
        public LicensePageConnectivityPlugin(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Connectivity Plugin for Xamarin and Windows\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageConnectivityPlugin.txt");
        }
    }
}
