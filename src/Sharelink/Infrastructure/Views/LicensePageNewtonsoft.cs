using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Shows the Newtonsoft.Json license; the body is read from a bundled text file.
    /// </summary>
    public class LicensePageNewtonsoft : LicensePageBase
    {
        public LicensePageNewtonsoft(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Newtonsoft.Json Copyright (MIT License) (c) 2007 Chris Poe\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageNewtonsoft.txt");
        }
    }
}
