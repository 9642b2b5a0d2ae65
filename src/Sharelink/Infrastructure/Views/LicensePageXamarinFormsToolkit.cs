/*
 * Supplies the title and license text for the Xamarin.Forms Toolkit license page, reading the text
 * from a bundled LicensePageXamarinFormsToolkit.txt file through CrossUtility.
 */
using Sharelink.Plugin.Utility;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
	public class LicensePageXamarinFormsToolkit : LicensePageBase
	{
		public LicensePageXamarinFormsToolkit(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
		{
		}

		protected override string GetLicenseTitle()
		{
			return "Xamarin.Forms Toolkit\n\n";
		}

		protected override string GetLicenseBody()
		{
			return CrossUtility.Current.GetFileContents("LicensePageXamarinFormsToolkit.txt");
		}
	}
}
