/*
 * Shows the favourite devices tab. It reuses the base class's layered layout, and when the base
 * first builds its list view this override sets fixed-height ungrouped rows bound to the
 * favourites list and binds the empty-state layer.
 */
using Xamarin.Forms;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Views
{
	class DiscoveryFilterFavorites : DiscoveryFilterViewBase
	{
		public DiscoveryFilterFavorites() : base()
		{
		}

		protected override AbsoluteLayout CreateView()
		{
			return this.MainLayout;
		}

		protected override void InitializeListView()
		{
			DiscoveryListView.HasUnevenRows = false;
			// Uneven rows are switched off above, so this fixed height replaces the base's
			// variable-height default.
			DiscoveryListView.RowHeight = SharelinkApp.ViewCells.DefaultHeight;
			DiscoveryListView.IsGroupingEnabled = false;
			DiscoveryListView.SetBinding(ListView.ItemsSourceProperty, nameof(IDiscoveryViewModel.MyFavoriteDevices));
			NoDevicesLayout.SetBinding(StackLayout.IsVisibleProperty, nameof(IDiscoveryNoDevicesFoundViewModel.NoDevicesFoundForFav));
			NoDevicesLabel.SetBinding(Label.TextProperty, nameof(IDiscoveryNoDevicesFoundViewModel.NoDevicesFoundMessageForFav));

			base.InitializeListView();
		}
	}
}
