/*
 * Builds the login settings page, which lists the devices whose passwords, codes or role the
 * discovery view model holds in RememberMeHistory. Each child view is created lazily on first
 * access and cached in a field, so every property hands back one shared instance. BottomView picks
 * its layout once, from whether the history is empty on first access. After that, RefreshUI keeps
 * the page current: it runs on ShouldRememberChanged, on history collection changes and after
 * CLEAR ALL. It refilters the list and, when the history becomes empty, swaps the list for the
 * empty-state label. CLEAR ALL clears each device's saved credentials first and then empties the
 * history.
 */
using System;
using System.Collections.Generic;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin;
using Xamarin.Forms;
using System.Linq;
using Sharelink.Plugin.Utility;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.Views
{
	public class LoginSettingsAllDevicesPage : LoginSettingsPageBase<IDiscoveryViewModel>
	{
		/// <summary>
		/// Both subscriptions call RefreshUI for as long as the view model lives. The history is
		/// cast to INotifyCollectionChanged, so the collection-change hook is attached only when
		/// the collection raises change events; otherwise only ShouldRememberChanged triggers a
		/// refresh.
		/// </summary>
		public LoginSettingsAllDevicesPage(IDiscoveryViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
		{
			viewModel.ShouldRememberChanged += (s, e) => { RefreshUI(); };
			var history = viewModel.RememberMeHistory as System.Collections.Specialized.INotifyCollectionChanged;
			if (history != null)
			{
				history.CollectionChanged += (s, e) => { RefreshUI(); };
			}
		}

		/// <summary>
		/// Uses an as-cast to ViewModelBase, because Title is set through that type rather than
		/// through the interface the page is typed on.
		/// </summary>
		protected override void SetVmTitle()
		{
			(Vm as Sharelink.Plugin.Abstractions.ViewModelBase).Title = "LOGIN SETTINGS";
		}

		protected override string CloseImageSource
		{
			get
			{
				return "icn_menu_caret_FFFFFF.png";
			}
		}
		SharelinkLabel _topLabel;
		/// <summary>
		/// The label is shown only while the binding context's RememberMeHistoryNotEmpty is true,
		/// so the heading disappears once nothing is saved.
		/// </summary>
		SharelinkLabel TopLabel
		{
			get
			{
				if (_topLabel == null)
				{
					_topLabel = new SharelinkLabel
					{
						Text = "Passwords, Codes, or Role may be saved to the following devices:",
						FontSize = 20,
						VerticalOptions = LayoutOptions.Start,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(20, 0, 0, 0),
							new Thickness(20, 0, 0, 0),
							new Thickness(10, 0, 0, 0),
							new Thickness(10, 0, 0, 0)
						})
					};
					_topLabel.SetBinding(VisualElement.IsVisibleProperty, "RememberMeHistoryNotEmpty");
				}
				return _topLabel;
			}
		}
		SharelinkLabel _individualDeviceSettingsLabel;
		SharelinkLabel IndividualDeviceSettingsLabel
		{
			get
			{
				if (_individualDeviceSettingsLabel == null)
				{
					_individualDeviceSettingsLabel = new SharelinkLabel
					{
						Text = "Individual Device Settings",
						FontSize = 20,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(0, 10, 0, 0),
							new Thickness(0, 5, 0, 0),
							new Thickness(0, 10, 0, 0),
							new Thickness(0, 5, 0, 0)
						})
					};
				}
				return _individualDeviceSettingsLabel;
			}
		}
		SharelinkLabel _elsLoginServerLabel;
		SharelinkLabel ELSServerLabel
		{
			get
			{
				if (_elsLoginServerLabel == null)
				{
					_elsLoginServerLabel = new SharelinkLabel
					{
						Text = "Enhanced Login Service Settings",
						FontSize = 20,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(0, 0, 0, 5),
							new Thickness(0, 0, 0, 0),
							new Thickness(0, 0, 0, 5),
							new Thickness(0, 0, 0, 0)
						})
					};
				}
				return _elsLoginServerLabel;
			}
		}

		SharelinkLabel _elsLoginSettingsLabel;
		SharelinkLabel ELSDeviceSettingsLabel
		{
			get
			{
				if (_elsLoginSettingsLabel == null)
				{
					_elsLoginSettingsLabel = new SharelinkLabel
					{
						Text = "Enhanced Login Server",
						FontSize = 16,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(0, 0, 0, 0),
							new Thickness(0, 0, 0, 0),
							new Thickness(0, 0, 0, 0),
							new Thickness(0, 0, 0, 0)
						})
					};
				}
				return _elsLoginSettingsLabel;
			}
		}
		SharelinkLabel _elsServerNameLabel;
		/// <summary>
		/// The label's text is bound to Name on its own Property wrapper, not on the page's binding
		/// context. That wrapper is built from Settings.Current.ElsHostname once, when the label is
		/// first created.
		/// </summary>
		SharelinkLabel ElsServerNameLabel
		{
			get
			{
				if (_elsServerNameLabel == null)
				{
					_elsServerNameLabel = new SharelinkLabel
					{
						FontSize = 16,
						FontAttributes = FontAttributes.Bold,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(0, 0, 0, 40),
							new Thickness(0, 0, 0, 30),
							new Thickness(0, 0, 0, 40),
							new Thickness(0, 0, 0, 30)
						}),
					};
					_elsServerNameLabel.SetBinding(Label.TextProperty, "Name");
					_elsServerNameLabel.BindingContext = new Property<string>(Settings.Current.ElsHostname);
				}
				return _elsServerNameLabel;
			}
		}
		BoxView _underline;
		BoxView Underline
		{
			get
			{
				if (_underline == null)
				{
					_underline = new BoxView
					{
						VerticalOptions = LayoutOptions.Center,
						Opacity = 0.4,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						HeightRequest = 1.5,
						BackgroundColor = Color.LightGray
					};
				}
				return _underline;
			}
		}
		SharelinkLabel _devicesLabel;
		SharelinkLabel DevicesLabel
		{
			get
			{
				if (_devicesLabel == null)
				{
					_devicesLabel = new SharelinkLabel 
					{
						Text = "Devices",
						FontSize = 20,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(0, 0, 0, 10),
							new Thickness(0, 0, 0, 10),
							new Thickness(0, 0, 0, 5),
							new Thickness(0, 0, 0, 5)
						})
					};
				}
				return _devicesLabel;
			}
		}
		Button _clearAllButton;
		Button ClearAllButton
		{
			get
			{
				if (_clearAllButton == null)
				{
					_clearAllButton = new Button
					{
						FontSize = 15,
						Text = "CLEAR ALL",
						WidthRequest = SharelinkApp.Size.GetSize(new List<double>
						{
							140,
							140,
							100,
							100
						}),
						HeightRequest = SharelinkApp.Size.GetSize(new List<double>
						{
							40,
							40,
							45,
							40
						}),
						VerticalOptions = LayoutOptions.Center,
						BackgroundColor = Color.Transparent,
						TextColor = Color.FromHex("#0061CD")
					};

					// The order matters here. The success message is shown first, then every
					// device is cleared, then the list is refreshed. RefreshUI may also run again
					// from the collection-change handler the constructor attached.
					_clearAllButton.Clicked += (s, e) => {
						DisplaySuccessMessage("All login settings have been removed");
						ClearAllCredentials();
						RefreshUI();
					};
					// The button is enabled only while RememberMeHistoryNotEmpty is true, so it
					// cannot be pressed on an empty history.
					_clearAllButton.SetBinding(VisualElement.IsEnabledProperty, "RememberMeHistoryNotEmpty");
				}
				return _clearAllButton;
			}
		}

		Grid _elsGrid;
		/// <summary>
		/// The grid stacks the four ELS labels vertically, one per row, in a single column. Every
		/// defined row is auto-sized, so each row is only as tall as its label.
		/// </summary>
		Grid ElsGrid
		{
			get
			{
				if (_elsGrid == null)
				{
					_elsGrid = new Grid
					{
						RowDefinitions =
						{
							new RowDefinition(),
							new RowDefinition(),
							new RowDefinition(),
							new RowDefinition()
						},
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(15, 0, 0, 0),
							new Thickness(15, 0, 0, 0),
							new Thickness(5, 0, 0, 0),
							new Thickness(5, 0, 0, 0)
						})
					};
					_elsGrid.RowDefinitions[0].Height = GridLength.Auto;
					_elsGrid.RowDefinitions[1].Height = GridLength.Auto;
					_elsGrid.RowDefinitions[2].Height = GridLength.Auto;
					_elsGrid.RowDefinitions[3].Height = GridLength.Auto;

					_elsGrid.Children.Add(ELSServerLabel, 0, 1);
					_elsGrid.Children.Add(ELSDeviceSettingsLabel, 0, 2);
					_elsGrid.Children.Add(ElsServerNameLabel, 0, 3);
					_elsGrid.Children.Add(IndividualDeviceSettingsLabel, 0, 4);

				}
				return _elsGrid;
			}
		}

		Grid _middleLayout;
		/// <summary>
		/// This one-row header puts the Devices label on the left and CLEAR ALL on the right, with
		/// the middle column as a gap.
		/// </summary>
		Grid MiddleLayout
		{
			get
			{
				if (_middleLayout == null)
				{
					_middleLayout = new Grid
					{
						RowDefinitions =
						{
							new RowDefinition()
						},
						ColumnDefinitions =
						{
							new ColumnDefinition(),
							new ColumnDefinition(),
							new ColumnDefinition()
						},
						IsClippedToBounds = true,
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Start,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(20, 10, 20, 0),
							new Thickness(20, 10, 20, 0),
							new Thickness(10, 10, 10, 0),
							new Thickness(10, 10, 10, 0)
						}),
					};
					_middleLayout.RowDefinitions[0].Height = GridLength.Star;
					// The star weights split the width 5:1:5. For example, 330 units of width
					// gives columns of 150, 30 and 150.
					_middleLayout.ColumnDefinitions[0].Width = new GridLength(5, GridUnitType.Star);
					_middleLayout.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
					_middleLayout.ColumnDefinitions[2].Width = new GridLength(5, GridUnitType.Star);
					_middleLayout.Children.Add(DevicesLabel, 0, 0);
					_middleLayout.Children.Add(ClearAllButton, 2, 0);
				}
				return _middleLayout;
			}
		}
		SharelinkLabel _noSavedCredentialsLabel;
		/// <summary>
		/// The same instance is placed in the stack by BottomView when it is built empty, and again
		/// by RefreshUI when the history empties later.
		/// </summary>
		protected SharelinkLabel NoSavedCredentialsLabel
		{
			get
			{
				if (_noSavedCredentialsLabel == null)
				{
					_noSavedCredentialsLabel = new SharelinkLabel
					{
						Text = "No passwords, codes, or role selections saved",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
						VerticalOptions = LayoutOptions.Start,
                        VerticalTextAlignment = TextAlignment.Center,
						FontSize = 20,
						Margin = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(0, 50, 0, 0),
							new Thickness(0, 50, 0, 0),
							new Thickness(0, 50, 0, 0),
							new Thickness(0, 50, 0, 0)
						})
					};
				}
				return _noSavedCredentialsLabel;
			}
		}
		StackLayout _loginSettingsLayout;
		protected StackLayout LoginSettingsLayout
		{
			get
			{
				if (_loginSettingsLayout == null)
				{
					_loginSettingsLayout = new StackLayout
					{
						Padding = 0,
						BackgroundColor = Color.Transparent,
						Spacing = 0,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand
					};
					_loginSettingsLayout.Children.Add(LoginSettingsListView);
				}
				return _loginSettingsLayout;
			}
		}
		ListView _loginSettingsListView;
		protected ListView LoginSettingsListView
		{
			get
			{
				if (_loginSettingsListView == null)
				{
					// RecycleElement reuses SavedCredentialsViewCell instances by changing their
					// binding context. The first ItemsSource is a deferred Where query over the
					// history, which shows only devices whose Credentials.ShouldRemember is true.
					_loginSettingsListView = new ListView(ListViewCachingStrategy.RecycleElement)
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						SeparatorVisibility = SeparatorVisibility.None,
						SeparatorColor = Color.Transparent,
						HasUnevenRows = true,
						BackgroundColor = Color.White,
						ItemsSource = Vm.RememberMeHistory.Where(d => d.Credentials.ShouldRemember),
						ItemTemplate = new DataTemplate(typeof(SavedCredentialsViewCell))
					};
				}
				return _loginSettingsListView;
			}
		}

		/// <summary>
		/// Runs the device's own ClearRememberMeCommand with a null parameter.
		/// </summary>
		private void ClearCredentials(IDiscoveredDeviceViewModel device)
		{
			device.ClearRememberMeCommand.Execute(null);
		}

		/// <summary>
		/// Null entries in the history are skipped. Each device is cleared while it is still in the
		/// history; only after the loop does the command that empties the whole history run.
		/// </summary>
		private void ClearAllCredentials()
		{
			foreach(var d in Vm.RememberMeHistory)
			{
				if(d != null)
				{
					ClearCredentials(d);
				}
			}
			Vm.RemoveAllDevicesFromRememberMeHistoryCommand.Execute(null);
		}

		/// <summary>
		/// When ELS features were not loaded, this returns an empty grid with zero width and height
		/// in place of ElsGrid.
		/// </summary>
		Grid ShouldLoadElsGrid()
		{
			if (SharelinkApp.DidLoadElsFeatures){
				return ElsGrid;
			}
			else
			{
				return new Grid { WidthRequest = 0, HeightRequest = 0 };
			}
		}

		ContentView _bottomView;
		/// <summary>
		/// The layout is chosen only on first access, by the history count at that moment. With no
		/// devices it is a plain stack ending in NoSavedCredentialsLabel. Otherwise it is a
		/// ScrollView whose stack ends in LoginSettingsLayout. In both layouts the swappable
		/// content is the stack's last child.
		/// </summary>
		protected override View BottomView
		{
			get
			{
				if (_bottomView == null)
				{
					if (Vm.RememberMeHistory.Count == 0)
					{
						_bottomView = new ContentView
						{
							Content = new StackLayout()
							{
								VerticalOptions = LayoutOptions.Start,
								Children =
								{
									ShouldLoadElsGrid(),
									TopLabel,
									MiddleLayout,
									Underline,
									NoSavedCredentialsLabel
								}
							}
						};
					}
					else
					{
						_bottomView = new ContentView
						{
							Content = new ScrollView
							{
								Content = new StackLayout
								{
									Children =
									{
										ShouldLoadElsGrid(),
										TopLabel,
										MiddleLayout,
										Underline,
										LoginSettingsLayout
									}
								}

							}
						};
					}
					// The padding and background are applied after either branch, so both layouts
					// get a top padding of 40 and a white background.
					_bottomView.Padding = new Thickness(0, 40, 0, 0);
					_bottomView.BackgroundColor = Color.White;
				}
				return _bottomView;
			}
		}

		/// <summary>
		/// Reads the backing fields rather than the lazy properties, so a refresh that runs before
		/// the page is built does not create those views.
		/// </summary>
		private void RefreshUI()
		{
			if (_loginSettingsListView != null)
			{
				// A filtered sequence raises no change events of its own. Assigning a freshly
				// materialised list therefore makes the ListView reload with the current
				// ShouldRemember devices.
				_loginSettingsListView.ItemsSource = Vm.RememberMeHistory.Where(d => d.Credentials.ShouldRemember).ToList();
			}
			// When the history is empty, the last child of the scrolled stack is replaced by the
			// empty-state label. For example, the children [ELS grid, TopLabel, MiddleLayout,
			// Underline, LoginSettingsLayout] lose index 4 and gain NoSavedCredentialsLabel.
			if (Vm.RememberMeHistory.Count == 0)
			{
				try
				{
					// These casts expect BottomView's ScrollView layout. If a cast gives null, or
					// _bottomView does not exist yet, the access throws, and the handler below
					// catches it.
					var test = _bottomView.Content as ScrollView;
					var next = test.Content as StackLayout;
					var children = next.Children;
					children.RemoveAt(children.Count - 1);
					children.Add(NoSavedCredentialsLabel);
				}
				catch(Exception e)
				{
					// Any exception from walking the view tree is traced at error level and is not
					// rethrown, so the page stays as it is.
					CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, $"Exception caught in LoginSettingsAllDevicesPage.RefreshUI(): {e.Message}");
				}
			}
		}
	}
}
