/*
 * Provides heading and body for LicensePageBase; the body is what
 * CrossUtility.Current.GetFileContents returns for the file sharing this class's name, read while
 * the page is built.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageCurrentActivity : LicensePageBase
    {
        public LicensePageCurrentActivity(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Current Activity\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageCurrentActivity.txt");
        }
    }
}
