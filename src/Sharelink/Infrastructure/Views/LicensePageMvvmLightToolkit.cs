/*
 * Hooks for LicensePageBase: a constant heading with two trailing newlines, and the license body,
 * which CrossUtility.Current.GetFileContents loads from the file named after this class.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageMvvmLightToolkit : LicensePageBase
    {
        public LicensePageMvvmLightToolkit(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Mvvm Light Toolkit\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageMvvmLightToolkit.txt");
        }
    }
}
