/*
 * Shows the end user license agreement through LicensePageBase: a constant bold heading over text
 * that CrossUtility.Current.GetFileContents loads from the matching text file.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageEula : LicensePageBase
    {
        public LicensePageEula(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "LANTEREX® ELECTRONICS END USER LICENSE AGREEMENT\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageEula.txt");
        }
    }
}
