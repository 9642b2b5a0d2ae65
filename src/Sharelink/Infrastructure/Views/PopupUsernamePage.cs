/*
 * A login page whose bottom area asks for a username, using a borderless entry bound two-way to
 * the view model's Name. The entry's placeholder shows LastValidDeviceName. Each control is built
 * lazily on first access and cached in its field. BottomView places the label and entry in the
 * middle column of a grid. The underline changes color with the entry's focus. When the page
 * disappears it runs the view model's LoginCommand, so leaving the page submits whatever Name
 * holds at that moment.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class PopupUsernamePage : ContentPageBase<ILoginViewModel>
    {
        BoxView _underline;
        BorderlessEntry _profileName;
        Label _usernameLabel;
        ContentView _bottomView;

        /// <summary>
        /// The page does no setup of its own; everything is passed to ContentPageBase.
        /// </summary>
        public PopupUsernamePage(ILoginViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
        {

        }

        BoxView Underline
        {
            get
            {
                // The ?? operator builds the BoxView only once. The focus handler and BottomView
                // therefore refer to the same instance.
                return _underline ?? (_underline = new BoxView()
                {
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.LightGray,
                    Opacity = 0.4,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1.5
                });
            }
        }

        protected BorderlessEntry ProfileName
        {
            get
            {
                if (_profileName == null)
                {
                    _profileName = new BorderlessEntry()
                    {
                        Keyboard = Keyboard.Text,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        PlaceholderColor = Color.LightGray,
                    };
                    // The handler sets the underline to the app's "Primary" color while the entry
                    // has focus and back to LightGray when focus leaves, which matches its initial
                    // color.
                    _profileName.FocusChanged += (s, e) =>
                    {

                        if (e.IsFocused)
                        {

                            Underline.BackgroundColor = SharelinkApp.GetColor("Primary");
                        }

                        else
                            Underline.BackgroundColor = Color.LightGray;
                    };

                    // Entry.Text binds two-way by default, so typing updates Name in the view
                    // model.
                    _profileName.SetBinding(Entry.TextProperty, "Name");
                    // The placeholder shows only while the entry is empty, hinting at the last
                    // valid device name.
                    _profileName.SetBinding(Entry.PlaceholderProperty, "LastValidDeviceName");
                }
                return _profileName;
            }
        }

        protected Label UsernameLabel
        {
            get
            {
                if (_usernameLabel == null)
                {
                    _usernameLabel = new Label
                    {
                        Text = "Username:",
                        TextColor = Color.FromHex("#6D6D72"),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        VerticalTextAlignment = TextAlignment.Center

                    };
                    _usernameLabel.FontSize = 20;
                }
                return _usernameLabel;
            }
        }

        protected override View BottomView
        {
            get
            {
                if (_bottomView == null)
                {
                    // The row heights are split 1:3, giving the label a quarter of the height and
                    // the entry the rest. The column widths are split 1:10:1; a 360-unit width
                    // gives 30, 300 and 30, and both controls sit in the 300-wide middle column.
                    _bottomView = new ContentView()
                    {
                        BackgroundColor = Color.White,
                        Content = new Grid
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            RowDefinitions =
                            {
                                new RowDefinition {Height = GridLength.Star},
                                new RowDefinition {Height = new GridLength(3, GridUnitType.Star)}
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition {Width = new GridLength(10, GridUnitType.Star) },
                                new ColumnDefinition {Width = new GridLength(1,GridUnitType.Star) },
                            }
                        }
                    };
                    // Zero spacing places the underline directly beneath the entry text.
                    var ProfileStack = new StackLayout
                    {
                        Spacing = 0,
                        Padding = new Thickness(0),
                        Children = { ProfileName, Underline }
                    };
                    (_bottomView.Content as Grid).Children.Add(UsernameLabel, 1, 0);
                    (_bottomView.Content as Grid).Children.Add(ProfileStack, 1, 1);

                }
                return _bottomView;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Vm comes from the base class. LoginCommand runs with a null parameter on every
            // disappearance, whatever caused the page to leave.
            Vm.LoginCommand.Execute(null);
        }
    }
}
