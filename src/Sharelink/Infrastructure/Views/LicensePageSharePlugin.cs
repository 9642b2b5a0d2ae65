/*
 * Supplies the title and the license text for the Share Plugin license page, reading the text from
 * a bundled LicensePageSharePlugin.txt file through CrossUtility.
 */
using Sharelink.Plugin.Utility;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
	public class LicensePageSharePlugin : LicensePageBase
	{
		public LicensePageSharePlugin(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
		{
		}

		protected override string GetLicenseTitle()
		{
			return "Share Plugin for Xamarin and Windows\n\n";
		}

		protected override string GetLicenseBody()
		{
			return CrossUtility.Current.GetFileContents("LicensePageSharePlugin.txt");
		}
	}
}
