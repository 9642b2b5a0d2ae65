/*
 * Base for the read-only license screens. It reuses the header and frame from ContentPageBase,
 * relabels the title, and fills the lower area with a scrolling white panel holding a bold
 * centered heading over left-aligned body text. Subclasses supply only the two strings, through
 * GetLicenseTitle and GetLicenseBody. The BottomView getter calls both while the base constructor
 * builds the page, so they must not rely on state set in a subclass constructor body.
 */
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public abstract class LicensePageBase : ContentPageBase<object>
    {
    	private ContentView _bottomView;

    	private SharelinkLabel _titleLabel;

        /// <summary>
        /// Passes no view model, so Vm and BindingContext stay null for every license page.
        /// </summary>
        public LicensePageBase(bool isFromDiscoveryPage = false) : base(null, isFromDiscoveryPage)
        {
        }

        protected override SharelinkLabel TitleLabel
        {
            get
            {
                if (_titleLabel == null)
                {
                    // Reuses the base label, tap-to-go-back included, and sets its text once; the
                    // base getter caches the same instance, so both fields point at one label.
                    _titleLabel = base.TitleLabel;
                    _titleLabel.Text = "LICENSE";
                }

                return _titleLabel;
            }
        }

        protected override string CloseImageSource
        {
            get
            {
                return "icn_menu_caret_FFFFFF.png";
            }
        }

        protected override View BottomView
        {
            get
            {
                var licenseTitle = new FormattedString
                {
                    Spans = {
                        new Span
                        {
                            Text = GetLicenseTitle(),
                            FontSize = 28,
                            FontAttributes = FontAttributes.Bold
                        }
                    }
                };

                var licenseBody = new FormattedString
                {
                    Spans = {
                        new Span
                        {
                            Text = GetLicenseBody()
                        }
                    }
                };

                // Only the first run builds the panel. Later reads, including the base
                // constructor's repeated ones, return this same view, so its layout bounds apply
                // to the view that was added.
                if (_bottomView == null)
                {
                    _bottomView = new ContentView
                    {
                        BackgroundColor = Color.White,
                        Padding = new Thickness(40.0),
                        Content = new ScrollView
                        {
                            Content = new StackLayout
                            {
                                Children = {
                                    new Label
                                    {
                                        FormattedText = licenseTitle,
                                        HorizontalTextAlignment = TextAlignment.Center
                                    },
                                    new Label
                                    {
                                        FormattedText = licenseBody,
                                        HorizontalTextAlignment = TextAlignment.Start
                                    }
                                }
                            }
                        }
                    };
                }

                return _bottomView;
            }
        }

        protected abstract string GetLicenseTitle();

        protected abstract string GetLicenseBody();
    }
}
