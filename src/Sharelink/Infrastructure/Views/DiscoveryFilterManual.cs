/*
 * Shows the manually added devices tab. When the base first builds its list view, this override
 * sets fixed-height ungrouped rows bound to the manual list and binds the empty-state overlay to
 * the manual flag and message.
 */
using Xamarin.Forms;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Views
{
	class DiscoveryFilterManual : DiscoveryFilterViewBase
	{
		public DiscoveryFilterManual() : base()
		{
		}

		protected override AbsoluteLayout CreateView()
		{
			return this.MainLayout;
		}

		protected override void InitializeListView()
		{
			DiscoveryListView.HasUnevenRows = false;
			DiscoveryListView.RowHeight = SharelinkApp.ViewCells.DefaultHeight;
			DiscoveryListView.IsGroupingEnabled = false;
			DiscoveryListView.SetBinding(ListView.ItemsSourceProperty, nameof(IDiscoveryViewModel.MyManuallyAddedDevices));
			// These paths resolve against the NoDevicesDetected object, which the base sets as the
			// binding context of the empty-state layout and label.
			NoDevicesLayout.SetBinding(StackLayout.IsVisibleProperty, nameof(IDiscoveryNoDevicesFoundViewModel.NoDevicesFoundForMan));
			NoDevicesLabel.SetBinding(Label.TextProperty, nameof(IDiscoveryNoDevicesFoundViewModel.NoDevicesFoundMessageForMan));

			base.InitializeListView();
		}
	}
}
