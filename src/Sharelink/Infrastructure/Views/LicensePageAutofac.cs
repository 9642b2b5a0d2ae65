/*
 * Supplies LicensePageBase with a fixed heading and with body text that
 * CrossUtility.Current.GetFileContents reads from a file named after this class.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageAutofac : LicensePageBase
    {
        public LicensePageAutofac(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Autofac\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageAutofac.txt");
        }
    }
}
