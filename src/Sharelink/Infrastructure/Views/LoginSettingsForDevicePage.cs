/*
 * Builds a page that lists the login settings remembered for one discovered device and lets the
 * user clear them. The constructor binds the credential list to the device view model and
 * subscribes to ShouldRememberChanged, so RefreshUI runs whenever that flag changes. BottomView is
 * built once, on first access, and at that moment ShouldRemember decides whether it shows the
 * credential list with a Clear button or an empty-state label. RefreshUI only moves it from the
 * list to the empty state. Each child view is created on first access and cached in its field, so
 * its getter returns the same instance afterwards.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class LoginSettingsForDevicePage : LoginSettingsPageBase<IDiscoveredDeviceViewModel>
    {
        /// <summary>
        /// Holds the constructor's view model cast to DiscoveredDeviceViewModel; the constructor
        /// and the Clear button handler both use it.
        /// </summary>
        private DiscoveredDeviceViewModel _deviceViewModel;
        SharelinkLabel _instructionsLabel;
        SharelinkLabel _noSavedCredentialsLabel;
        StackLayout _loginSettingsLayout;
        ListView _loginSettingsListView;
        Button _clearAllButton;
        ContentView _bottomView;

        public LoginSettingsForDevicePage(IDiscoveredDeviceViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
        {
            // The view model must be a DiscoveredDeviceViewModel: otherwise the as-cast yields
            // null and the next two lines dereference it.
            _deviceViewModel = viewModel as DiscoveredDeviceViewModel;
            // This first access creates the list view, whose getter copied the page's
            // BindingContext; that context is replaced here with the device view model.
            LoginSettingsListView.BindingContext = _deviceViewModel;
            // When ShouldRemember is changed elsewhere, this handler switches the bottom area to
            // the empty state.
            _deviceViewModel.Credentials.ShouldRememberChanged += (s, e) => 
            {
                RefreshUI();
            };
        }
        /// <summary>
        /// The base constructor calls this before this class's constructor body runs, so it may
        /// rely on Vm but not on _deviceViewModel.
        /// </summary>
        protected override void SetVmTitle()
        {
            (Vm as Plugin.Abstractions.ViewModelBase).Title = "LOGIN SETTINGS";
        }

        protected SharelinkLabel InstructionsLabel
        {
            get
            {
                if (_instructionsLabel == null)
                {
                    _instructionsLabel = new SharelinkLabel()
                    {
                        Text = "The following credentials are saved for this device",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = 20,
                    };
                }
                return _instructionsLabel;
            }
        }
        protected SharelinkLabel NoSavedCredentialsLabel
        {
            get
            {
                if (_noSavedCredentialsLabel == null)
                {
                    _noSavedCredentialsLabel = new SharelinkLabel()
                    {
                        Text = "No role selection, password, or code saved for this device",
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Start,
                        FontSize = 20,
                    };
                }
                return _noSavedCredentialsLabel;
            }
        }

        protected StackLayout LoginSettingsLayout
        {
            get
            {
                if (_loginSettingsLayout == null)
                {
                    _loginSettingsLayout = new StackLayout()
                    {
                        Spacing = 0,
                        Padding = 0,
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,

                    };
                    // The list view is the layout's only child, so this layout just adds a white
                    // filling wrapper around it.
                    _loginSettingsLayout.Children.Add(LoginSettingsListView);
                }
                return _loginSettingsLayout;
            }
        }
        protected ListView LoginSettingsListView
        {
            get
            {
                if (_loginSettingsListView == null)
                {
                    // Items are the saved remember-me parameters. RecycleElement reuses cells as
                    // rows scroll, and SavedCredentialsForDeviceViewCell draws each row.
                    var rmObservable = Vm.Credentials.RememberMeHistoryParametersSaved;
                    _loginSettingsListView = new ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        SeparatorVisibility = SeparatorVisibility.None,
                        SeparatorColor = Color.Transparent,
                        BackgroundColor = Color.White,
                        HasUnevenRows = true,
                        ItemsSource = rmObservable,
                        ItemTemplate = new DataTemplate(typeof(SavedCredentialsForDeviceViewCell)),
                    };
                    _loginSettingsListView.BindingContext = BindingContext;
                }
                return _loginSettingsListView;
            }
        }

        Button ClearAllButton
        {
            get
            {
                if (_clearAllButton == null)
                {
                    _clearAllButton = new Button()
                    {
                        Text = "Clear Login Settings",
                        WidthRequest = 200,
                        HeightRequest = 80,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                    };

                    _clearAllButton.Clicked += (s, e) =>
                    {
                        // Order matters. The clear command runs first, so the saved parameter list
                        // refreshed next reflects the cleared state. Then the device is dropped
                        // from the discovery remember-me history, a toast names the host, and
                        // RefreshUI swaps in the empty-state label if ShouldRemember now reads
                        // false.
                        _deviceViewModel.ClearRememberMeCommand.Execute(null);
                        _deviceViewModel.Credentials.UpdateRememberMeHistoryParametersSaved();
                        
                        Locator.Current.Discovery.RemoveSingleDeviceFromRememberMeHistoryCommand.Execute(_deviceViewModel);
                        DisplaySuccessMessage(string.Format("Removed login settings for {0}", _deviceViewModel.Model.HostName));
                        RefreshUI();
                    };
                    // The button is enabled only while Credentials.ShouldRemember is true; the
                    // path resolves against the button's inherited binding context.
                    _clearAllButton.SetBinding(IsEnabledProperty, "Credentials.ShouldRemember");
                }
                return _clearAllButton;
            }
        }

        void RefreshUI()
        {
            try
            {
                // Only the change to no saved credentials is handled. The stack is emptied before
                // the empty-state label is added, so repeated calls leave one label. If BottomView
                // has not been built, _bottomView is null and the exception is logged instead of
                // thrown.
                if (!Vm.Credentials.ShouldRemember)
                {
                    (_bottomView.Content as StackLayout).Children.Clear();
                    (_bottomView.Content as StackLayout).Children.Add(NoSavedCredentialsLabel);
                }
            }
			catch (System.Exception e)
			{
				Plugin.Utility.CrossUtility.Current.DebugLogger.Trace(Data.Abstractions.Enums.LogLevel.Error, string.Format("Exception caught in LoginSettingsAllDevicesPage.RefreshUI(): {0}", e.Message));
			}
        }

        protected override View BottomView
        {
            get
            {

                if (_bottomView == null)
                {
                    _bottomView = new ContentView()
                    {
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Padding = new Thickness(10, 40),
                        Content = new StackLayout(),
                    };

                    // The choice is made once, at first build; a later change to ShouldRemember
                    // reaches this view only through RefreshUI.
                    if (Vm.Credentials.ShouldRemember)
                    {
                        (_bottomView.Content as StackLayout).Children.Add(InstructionsLabel);
                        (_bottomView.Content as StackLayout).Children.Add(LoginSettingsLayout);
                        (_bottomView.Content as StackLayout).Children.Add(new SharelinkLabel() { MinimumHeightRequest = 60 });
                        (_bottomView.Content as StackLayout).Children.Add(ClearAllButton);
                    }
                    else
                    {
                        (_bottomView.Content as StackLayout).Children.Add(NoSavedCredentialsLabel);
                    }
                }
                return _bottomView;
            }
        }
    }
}
