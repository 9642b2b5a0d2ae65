/*
 * Draws the coloured filter bar across the top of the discovery screen. On the left, a grid holds
 * one selectable button per tab filter from the discovery view model. On the right, an ellipsis
 * icon opens the options popup. When a filter button reports a selection, the bar clears every
 * other button's selection and re-raises the index through PositionSelected. After the left grid's
 * first size change, it gives every icon the same height so the icons line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;

namespace Sharelink.Infrastructure.Views
{
	class DiscoveryFilterTopView : StackLayout
	{
		Grid left;
		Grid right;
		private List<DiscoveryFilterButtonContentView> buttons;
		/// <summary>
		/// Backing delegate for PositionSelected; OnItemSelected invokes it only when at least one
		/// handler is attached.
		/// </summary>
		EventHandler<SelectedPositionChangedEventArgs> _positionSelected;
		PopupMenuOptionsPage _popupMenuOptionsPage;

		public event EventHandler<SelectedPositionChangedEventArgs> PositionSelected
		{
			add
			{
				_positionSelected += value;
			}
			remove
			{
				_positionSelected -= value;
			}
		}

		protected void OnItemSelected(object sender, SelectedPositionChangedEventArgs e)
		{
			_positionSelected?.Invoke(sender, e);
		}

		private IDiscoveryViewModel Vm => Locator.Current.Discovery;

		public DiscoveryFilterTopView()
		{
			Padding = 0;
			HeightRequest = SharelinkApp.Size.GetSize(new List<double>() { 85, 85, 95, 95 });
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = SharelinkApp.GetColor("PrimaryDark");

			BindingContext = this.Vm;
			// Built once here and pushed again on each ellipsis tap, so the popup keeps a single
			// instance.
			_popupMenuOptionsPage = new PopupMenuOptionsPage(false);
			Initialize();
		}

		private void Initialize()
		{
			buttons = new List<DiscoveryFilterButtonContentView>(Vm.TabFilterCollection.Count);
			// Left is added first, so the filter buttons sit before the ellipsis group in the
			// horizontal stack.
			this.Children.Add(this.Left);
			this.Children.Add(this.Right);
		}

		private Grid Left
		{
			get
			{
				if (left == null)
				{
					left = new Grid
					{
						Padding = 0,
						ColumnSpacing = 0,
						RowSpacing = 0,
						BackgroundColor = Color.Transparent,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						ColumnDefinitions =
						{
							new ColumnDefinition { Width = GridLength.Star },
							new ColumnDefinition { Width = GridLength.Star },
							new ColumnDefinition { Width = GridLength.Star }
						},
					};
					// Each button goes in column i of row 0; the three star columns split the
					// width evenly for up to three filters.
					for (var i = 0; i <= Vm.TabFilterCollection.Count - 1; i++)
					{
						var button = new DiscoveryFilterButtonContentView(Vm.TabFilterCollection[i]);
						button.ItemSelected += OnFilterButtonSelected;
						this.buttons.Add(button);
						left.Children.Add(button, i, 0);
					}
					// Label heights are only known after layout, so icon sizing waits for this
					// event.
					left.SizeChanged += OnLeftGridSizeChanged;
				}
				return left;
			}
		}

		/// <summary>
		/// The image and the transparent button both sit in the grid's single cell, so the button
		/// takes taps across the icon's area.
		/// </summary>
		private Grid Right => right ?? (right = new Grid
		{
			Padding = SharelinkApp.Size.GetSize(new List<Thickness>
			{
				new Thickness(0, 0, 13, 0),
				new Thickness(0, 0, 0, 0),
				new Thickness(0, 0, 7, 0),
				new Thickness(0, 0, 0, 0)
			}),
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
			BackgroundColor = Color.Transparent,
			Children =
			{
				new Image
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = SharelinkApp.Size.GetSize(new List<double>{40,40,32,32}),
					HeightRequest =SharelinkApp.Size.GetSize(new List<double>{40,40,32,32}),
					Source = "icn_tab_ellipsis.png",
				},
				EllipsisButton,
			}
		});

		private Button ellipsisButton;
		private Button EllipsisButton
		{
			get
			{
				if (ellipsisButton == null)
				{
					ellipsisButton = new DiscoveryFilterButton
					{
						BackgroundColor = Color.Transparent,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
					};
					ellipsisButton.Clicked += async (s, e) =>
					{
						// This stops a second popup from stacking while one is open or a device
						// connection attempt is running; IsOpen is set before the await so a quick
						// second tap is also blocked.
						if (!PopupMenuOptionsPage.IsOpen && !Locator.Current.ConnectDeviceService.AttemptingToConnect)
						{
							PopupMenuOptionsPage.IsOpen = true;
							await NavigationService.PushPopupAsync(_popupMenuOptionsPage, true);
						}
					};
				}
				return ellipsisButton;
			}
		}

		/// <summary>
		/// Marks the first filter button selected when any exist; with an empty list nothing
		/// happens.
		/// </summary>
		internal void ShowContent(int index)
		{
			var b = buttons.FirstOrDefault();
			if (b != null)
			{ 
				b.SetSelected(true);
			}
		}

		void OnFilterButtonSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Filter buttons report their own index as the selected item. For example, tapping
			// index 2 deselects the buttons at indexes 0 and 1, then raises PositionSelected with
			// 2.
			int index = (int)e.SelectedItem;

			foreach (var i in (from b in buttons where b.Index != index select b))
				i.SetSelected(false);

			OnItemSelected(this, new SelectedPositionChangedEventArgs(index));
		}

		void OnLeftGridSizeChanged(object sender, EventArgs e)
		{
			(sender as Grid).SizeChanged -= OnLeftGridSizeChanged;

			// The handler detaches itself, so this runs on the first size change only. Each icon's
			// height is the button contents minus spacing, minus the tallest label, minus 3. For
			// example, 80 − 6 − 20 − 3 gives 51.
			double maxLabelSize = 0;
			foreach(var button in buttons)
			{
				maxLabelSize = Math.Max(maxLabelSize, button.ButtonLabel.Height);
			}

			foreach(var button in buttons)
			{
				button.Icon.HeightRequest = button.ButtonContents.Height - button.ButtonContents.Spacing - maxLabelSize - 3;
			}
		}
	}
}
