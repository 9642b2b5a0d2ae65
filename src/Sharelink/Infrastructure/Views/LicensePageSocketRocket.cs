/*
 * Gives the Socket Rocket licence page a fixed title, ended by two newlines, and a body read from
 * the bundled text file "LicensePageSocketRocket.txt".
 */
using Sharelink.Plugin.Utility;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
	public class LicensePageSocketRocket : LicensePageBase
	{
		public LicensePageSocketRocket(bool isFromDiscoveryPage = false) : base(isFromDiscoveryPage)
		{
		}

		protected override string GetLicenseTitle()
		{
			return "Socket Rocket\n\n";
		}

		protected override string GetLicenseBody()
		{
			return CrossUtility.Current.GetFileContents("LicensePageSocketRocket.txt");
		}
	}
}
