/*
 * Implements only the two LicensePageBase hooks: a short constant heading, and license text loaded
 * through CrossUtility.Current.GetFileContents from the matching file.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageRdaSocketsForPcl : LicensePageBase
    {
        public LicensePageRdaSocketsForPcl(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Sockets Plugin\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageRdaSocketsForPcl.txt");
        }
    }
}
