/*
 * Supplies the title and license text for the Xamarin.iOS toast messages license page, reading the
 * text from a bundled LicensePageToastMessagesForXamarinIOS.txt file through CrossUtility.
 */
using Sharelink.Plugin.Utility;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
	public class LicensePageToastMessagesForXamarinIOS : LicensePageBase
	{
		public LicensePageToastMessagesForXamarinIOS(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
		{
		}

		protected override string GetLicenseTitle()
		{
			return "Toast messages for Xamarin.iOS\n\n";
		}

		protected override string GetLicenseBody()
		{
			return CrossUtility.Current.GetFileContents("LicensePageToastMessagesForXamarinIOS.txt");
		}
	}
}
