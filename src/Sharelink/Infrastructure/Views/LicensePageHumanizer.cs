/*
 * Returns a constant heading naming the library and its license, and loads the full license body
 * by file name through CrossUtility.Current.GetFileContents.
 */
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Views
{
    public class LicensePageHumanizer : LicensePageBase
    {
        public LicensePageHumanizer(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
        {
        }

        protected override string GetLicenseTitle()
        {
            return "Humanizer.Core (MIT License) Copyright (c) 2015 Alex Doe, Sam Roe\n\n";
        }

        protected override string GetLicenseBody()
        {
            return CrossUtility.Current.GetFileContents("LicensePageHumanizer.txt");
        }
    }
}
