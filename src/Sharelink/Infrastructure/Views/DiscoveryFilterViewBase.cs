/*
 * Provides the shared layout for the discovery tab views. A full-size absolute layout stacks a
 * pull-to-refresh device list under a touch-transparent "no devices" message. All parts are built
 * lazily on first access. The constructor asks the subclass for its root through CreateView.
 * Building the list view calls the virtual InitializeListView, where subclasses bind rows and the
 * empty state before the base adds the refresh bindings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
	abstract class DiscoveryFilterViewBase : ContentView
	{
		AbsoluteLayout _mainLayout;
		ListView _discoListView;
		StackLayout _discoListLayout;
		StackLayout _noDevicesLayout;
		SharelinkLabel _noDevicesLabel;

		public DiscoveryCardViewCell DiscoListViewCard
		{
			get
			{
				return DiscoveryListView.ItemTemplate.Values.Values as DiscoveryCardViewCell;
			}
		}

		/// <summary>
		/// CreateView is virtual and runs here, before any subclass constructor body. Subclasses
		/// return MainLayout, and that first access builds the whole view tree.
		/// </summary>
		public DiscoveryFilterViewBase()
		{
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Color.Transparent;
			BindingContext = Vm;

			Content = CreateView();
		}

		protected abstract AbsoluteLayout CreateView();

		protected IDiscoveryViewModel Vm => Locator.Current.Discovery;

		protected IViewModelBase VMb => Vm as IViewModelBase;

		/// <summary>
		/// Both layers use proportional bounds (0,0,1,1) with all flags, so each fills the layout;
		/// the empty-state layer is added second and is drawn over the list.
		/// </summary>
		protected AbsoluteLayout MainLayout => _mainLayout ?? (_mainLayout = new AbsoluteLayout
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			BackgroundColor = Color.Transparent,
			Children =
			{
				{ DiscoveryListViewLayout, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All},
				{ NoDevicesLayout, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All}
			}
		});

		protected ListView DiscoveryListView
		{
			get
			{
				if (_discoListView == null)
				{
					// These defaults apply to every tab; subclasses override row settings inside
					// InitializeListView.
					_discoListView = new ListView(ListViewCachingStrategy.RetainElement)
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						SeparatorVisibility = SeparatorVisibility.None,
						SeparatorColor = Color.Transparent,
						HasUnevenRows = true,
						BackgroundColor = Color.FromHex("#F0F0F0"),
						IsPullToRefreshEnabled = true,
						ItemTemplate = new DataTemplate(typeof(DiscoveryCardViewCell)),
					};
					// Clearing SelectedItem after a tap keeps the row from staying highlighted, so
					// tapping the same item again still counts as a new selection.
					_discoListView.ItemTapped += (sender, e) =>
					{
						if (e.Item == null)
							return;

						Task.Delay(500);
						var listView = sender as ListView;
						if (listView != null)
							listView.SelectedItem = null;

					};
					// This runs after the field is assigned, so an override that reads
					// DiscoveryListView gets this same instance rather than re-entering the
					// builder.
					InitializeListView();
				}
				return _discoListView;
			}
		}

		protected Label NoDevicesLabel
		{
			get
			{
				if (_noDevicesLabel == null)
				{
					_noDevicesLabel = SharelinkApp.Labels.GetLabel(string.Empty,
						SharelinkApp.GetColor("LabelSectionText"), FontAttributes.None,
						SharelinkApp.Font.GetNamedSize(typeof(Label), new List<NamedSize>()
						{
							NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium
						}), null);
					_noDevicesLabel.HorizontalOptions = LayoutOptions.Center;
					_noDevicesLabel.HorizontalTextAlignment = TextAlignment.Center;
					_noDevicesLabel.VerticalOptions = LayoutOptions.StartAndExpand;
					// Bindings that subclasses set on this label resolve against
					// NoDevicesDetected, not the discovery view model itself.
					_noDevicesLabel.BindingContext = Vm.NoDevicesDetected;
				}
				return _noDevicesLabel;
			}
		}

		protected StackLayout NoDevicesLayout
		{
			get
			{
				if (_noDevicesLayout == null)
				{
					// It starts hidden and is input-transparent, so even when a binding shows it,
					// touches still reach the list underneath.
					_noDevicesLayout = new StackLayout()
					{
						IsVisible = false,
						InputTransparent = true,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.Transparent,
						Padding = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(55, 100, 55, 0),
							new Thickness(55, 100, 55, 0),
							new Thickness(25, 75, 25, 0),
							new Thickness(25, 75, 25, 0)
						}),
						BindingContext = Vm.NoDevicesDetected,
						Children = { NoDevicesLabel }
					};
					AbsoluteLayout.SetLayoutBounds(_noDevicesLayout, new Rectangle(0, 0, 1, 1));
					AbsoluteLayout.SetLayoutFlags(_noDevicesLayout, AbsoluteLayoutFlags.All);
				}
				return _noDevicesLayout;
			}
		}

		protected StackLayout DiscoveryListViewLayout => _discoListLayout ?? (_discoListLayout = new StackLayout
		{
			Spacing = 0,
			Padding = 0,
			BackgroundColor = Color.Transparent,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Children = { DiscoveryListView }
		});

		/// <summary>
		/// Overrides call this last. Pull-to-refresh runs RefreshCommand, and IsRefreshing is
		/// two-way with IsBusy, so the spinner stops when the view model clears IsBusy.
		/// </summary>
		protected virtual void InitializeListView()
		{
			DiscoveryListView.SetBinding(ListView.RefreshCommandProperty, nameof(IDiscoveryViewModel.RefreshCommand));
			DiscoveryListView.SetBinding(ListView.IsRefreshingProperty, new Binding(nameof(IViewModelBase.IsBusy), BindingMode.TwoWay));
		}
	}
}
