/*
 * Wraps NavigationPage so each instance gets the app's navigation bar colours, and when built
 * around a non-null root page, copies that page's title and icon.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls {
	public class AppNavigationPage : NavigationPage {

		public AppNavigationPage(Page root)
			: base(root) {
			Init();
			if (root == null)
				return;
			Title = root.Title;
			Icon = root.Icon;
		}

		public AppNavigationPage() {
			Init();
		}

		void Init() {
			BarBackgroundColor = SharelinkApp.GetColor("PrimaryDarkNavigationHeader");
			BarTextColor = SharelinkApp.GetColor("NavigationText");
		}
	}
}
