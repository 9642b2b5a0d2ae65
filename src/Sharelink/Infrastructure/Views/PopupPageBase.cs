/*
 * Base for popup pages that offer a remember-me option. Derived classes supply the label text and
 * the switch binding. The base lazily builds a two-column Grid that holds a gray label and a
 * Switch. Reading RememberMeLayout first creates the grid and sets its column widths, then pulls
 * in the label and switch through their own lazy getters, so each control is built once and then
 * reused.
 */
using Rg.Plugins.Popup.Pages;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sharelink.Infrastructure.Views
{
    public abstract class PopupPageBase : PopupPage
    {
        /// <summary>
        /// Read only once, when the label is first created; later changes to this value do not
        /// reach the label.
        /// </summary>
        protected abstract string RememberMeLabelText { get; }
        private Grid _rememberMeLayout;
        private SharelinkLabel _rememberMeLabel;
        private Switch _rememberMeSwitch;
        protected abstract void SetRememberMeSwitchBinding();

        protected Grid RememberMeLayout
        {
            get
            {
                if (_rememberMeLayout == null)
                {
                    _rememberMeLayout = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        IsClippedToBounds = true,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center
                    };
                    _rememberMeLayout.RowDefinitions.Add(new RowDefinition());
                    _rememberMeLayout.ColumnDefinitions.Add(new ColumnDefinition());
                    _rememberMeLayout.ColumnDefinitions.Add(new ColumnDefinition());

                    _rememberMeLayout.RowDefinitions[0].Height = GridLength.Auto;

                    // Runs after both columns exist and _rememberMeLayout is assigned, which an
                    // override relies on when it indexes ColumnDefinitions.
                    SetRememberMeLayoutColumnWidths();

                    _rememberMeLayout.Children.Add(RememberMeLabel, 0, 0);
                    _rememberMeLayout.Children.Add(RememberMeSwitch, 1, 0);
                }
                return _rememberMeLayout;
            }
        }

        /// <summary>
        /// The default split is 3:2 by star, so a grid 500 units wide gives the label column 300
        /// and the switch column 200; overrides can change the ratio.
        /// </summary>
        protected virtual void SetRememberMeLayoutColumnWidths()
        {
            _rememberMeLayout.ColumnDefinitions[0].Width = new GridLength(3, GridUnitType.Star);
            _rememberMeLayout.ColumnDefinitions[1].Width = new GridLength(2, GridUnitType.Star);

        }

        private SharelinkLabel RememberMeLabel
        {
            get
            {
                if (_rememberMeLabel == null)
                {
                    // Created with empty text and then given RememberMeLabelText, so the abstract
                    // property is read when the layout is first accessed, not when the page is
                    // constructed.
                    _rememberMeLabel = SharelinkApp.Labels.GetLabel(string.Empty, Color.Gray, FontAttributes.None,
                        SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium), null);
                    _rememberMeLabel.Text = RememberMeLabelText;
                    _rememberMeLabel.HorizontalOptions = LayoutOptions.Start;
                    _rememberMeLabel.VerticalOptions = LayoutOptions.Center;
                    _rememberMeLabel.WidthRequest = SharelinkApp.Size.GetSize(new[] { 250.00d, 250.00, 250.00, 250.00 });
                }
                return _rememberMeLabel;
            }
        }

        protected Switch RememberMeSwitch
        {
            get
            {
                if (_rememberMeSwitch == null)
                {
                    // Built on first access and reused afterwards; derived classes reach it
                    // through this protected getter.
                    _rememberMeSwitch = new Switch
                    {
                        WidthRequest = SharelinkApp.Size.GetSize(new[] { 250.00d, 250.00, 180.00, 180.00 }),
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center
                    };
                }
                return _rememberMeSwitch;
            }
        }
    }
}
