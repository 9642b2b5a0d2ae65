using Lanterex.Platform;
using Lanterex.Platform.Abstractions.Utility;
using Lanterex.Platform.Utility;
using System;
using Xamarin.Forms;

using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin;
using System.Threading.Tasks;
using System.Collections.Generic;
using MenuItem = Sharelink.Infrastructure.Model.MenuItem;

namespace Sharelink.Infrastructure.Views
{
    public class AboutPage : ContentPageBase<InfoViewModel>
    {
    	private StackLayout _entireLayout;

    	private StackLayout _headerLayout;

    	private StackLayout _productNameAndProductVersionLayout;

        private BoxView _separator;

        private SharelinkLabel _productNameLabel;

    	private SharelinkLabel _versionLabel;

    	private SharelinkLabel _copyrightLabel;

    	private SharelinkLabel _partNumberLabel;

    	private Button _loggingButton;

    	private ListView _aboutListView;

        /// <summary>
        /// Idle background of the logging button; the second color marks it busy while a log
        /// archive is sent. Both are field initializers, so they already hold their values when the
        /// base constructor reads BottomView.
        /// </summary>
        private Color _button2ndBgdColorDefault = Color.White;

        private Color _button2ndBgdColorSelected = Color.FromHex("#99C0EB");

        /// <summary>
        /// The body is empty because the base constructor reads BottomView, which builds every view
        /// below before this body runs.
        /// </summary>
        public AboutPage(InfoViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
        {
        }

        /// <summary>
        /// Caret icon replaces the base class's cancel icon on this page.
        /// </summary>
        protected override string CloseImageSource
        {
            get
            {
                return "icn_menu_caret_FFFFFF.png";
            }
        }

        private StackLayout EntireLayout
        {
            get
            {
                if (_entireLayout == null)
                {
                    // Padding is one of four per-device thickness values chosen by
                    // SharelinkApp.Size.GetSize; the children stack in declaration order with 5
                    // units between them.
                    _entireLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 5.0,
                        BackgroundColor = Color.White,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(40.0),
                            new Thickness(40.0),
                            new Thickness(20.0),
                            new Thickness(20.0)
                        }),
                        Children = {
                            HeaderLayout,
                            Separator,
                            ListViewAbout
                        }
                    };

                    // Appended after the list so that the logging button, with EndAndExpand, sits
                    // at the bottom; other platforms never create it.
                    if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android)
                    {
                        _entireLayout.Children.Add(LoggingButton);
                    }
                }

                return _entireLayout;
            }
        }

        private StackLayout HeaderLayout
        {
            get
            {
                if (_headerLayout == null)
                {
                    // All four size entries add 5 units of bottom padding under the header text.
                    _headerLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.White,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(0, 0, 0, 5),
                            new Thickness(0, 0, 0, 5),
                            new Thickness(0, 0, 0, 5),
                            new Thickness(0, 0, 0, 5)
                        }),
                        Children = {
                            ProductNameAndProductVersionLayout,
                            CopyrightLabel,
                            PartNumberLabel
                        }
                    };
                }

                return _headerLayout;
            }
        }

        private BoxView Separator
        {
            get
            {
                if (_separator == null)
                {
                    // Both Color and BackgroundColor use the separator color; the height is 1 or
                    // 0.5, depending on which of the four size entries GetSize returns.
                    _separator = new BoxView()
                    {
                        Color = SharelinkApp.GetColor("ListSeparator"),
                        BackgroundColor = SharelinkApp.GetColor("ListSeparator"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = SharelinkApp.Size.GetSize(new List<double>{ 1.0, 1.0, 0.5, 0.5 })
                    };
                }

                return _separator;
            }
        }

        private StackLayout ProductNameAndProductVersionLayout
        {
            get
            {
                if (_productNameAndProductVersionLayout == null)
                {
                    _productNameAndProductVersionLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.White,
                        Children = {
                            ProductNameLabel,
                            VersionLabel
                        }
                    };
                }

                return _productNameAndProductVersionLayout;
            }
        }

        private SharelinkLabel ProductNameLabel
        {
            get
            {
                if (_productNameLabel == null)
                {
                    _productNameLabel = new SharelinkLabel
                    {
                        Text = "ShareLink Pro",
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.Black,
                        BackgroundColor = Color.White
                    };
                }

                return _productNameLabel;
            }
        }

        private SharelinkLabel VersionLabel
        {
            get
            {
                if (_versionLabel == null)
                {
                    // Joins CurrentVersion and VersionCode with a dot after the word Version; the
                    // text is read once, when the label is first built.
                    _versionLabel = new SharelinkLabel
                    {
                        Text = $"Version {CrossUtility.Current.Version.CurrentVersion}.{CrossUtility.Current.Version.VersionCode}",
                        TextColor = Color.Black,
                        BackgroundColor = Color.White
                    };
                }

                return _versionLabel;
            }
        }

        private SharelinkLabel CopyrightLabel
        {
            get
            {
                if (_copyrightLabel == null)
                {
                    // The end year comes from the device clock when the label is first built, so
                    // it stays fixed while the page lives.
                    _copyrightLabel = new SharelinkLabel
                    {
                        Text = $"©2018-{DateTime.Now.Year} Lanterex Electronics",
                        TextColor = Color.Black,
                        BackgroundColor = Color.White
                    };
                }

                return _copyrightLabel;
            }
        }

        private SharelinkLabel PartNumberLabel
        {
            get
            {
                if (_partNumberLabel == null)
                {
                    _partNumberLabel = new SharelinkLabel
                    {
                        Text = GetPartNumberString(),
                        TextColor = Color.Black,
                        FontAttributes = FontAttributes.Bold,
                        BackgroundColor = Color.White
                    };
                }

                return _partNumberLabel;
            }
        }

        private Button LoggingButton
        {
            get
            {
                if (_loggingButton == null)
                {
                    _loggingButton = new Button
                    {
                        BackgroundColor = _button2ndBgdColorDefault,
                        FontSize = 16,
                        FontFamily = "OpenSans-SemiBold",
                        FontAttributes = FontAttributes.Bold,
                        Text = "Share Recent Data Logs",
                        TextColor = Color.FromHex("#0053AD"),
                        BorderWidth = 1,
                        BorderColor = Color.FromHex("#0062CC"),
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.Fill
                    };

                    // Subscribed inside the null check, so the handler is attached only once
                    // however often the property is read.
                    _loggingButton.Clicked += OnLoggingButton_ClickedAsync;
                }

                return _loggingButton;
            }
        }

        /// <summary>
        /// The method is async void because it is an event handler. The button is first disabled
        /// and tinted, so repeat taps cannot start a second send. The zip-and-send then runs on a
        /// thread-pool thread, keeping the UI responsive. Code after the await resumes on the UI
        /// context, and the button is restored only once the background call returns.
        /// </summary>
        private async void OnLoggingButton_ClickedAsync(object sender, EventArgs e)
        {
            _loggingButton.IsEnabled = false;
            _loggingButton.BackgroundColor = _button2ndBgdColorSelected;

            await Task.Run(() => {
                // The full namespace is needed because Sharelink.Plugin.Utility is not imported
                // here; the unqualified CrossUtility used for the version text comes from the
                // imported namespaces.
                Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.SendLogZipArchive();
            });

            _loggingButton.BackgroundColor = _button2ndBgdColorDefault;
            _loggingButton.IsEnabled = true;
        }

        private string GetPartNumberString()
        {
            // Non-Android platforms and Android each get their own fixed part-number string.
            if (CrossDeviceInfo.Current.Platform != Lanterex.Platform.Abstractions.Platform.Android)
            {
                return "Part # 79-640-05";
            }
            else
            {
                return "Part # 79-640-06";
            }
        }

        private ListView ListViewAbout
        {
            get
            {
                if (_aboutListView == null)
                {
                    // The selector picks AboutHyperlinkItemCell or AboutMenuItemCell for each row;
                    // with HasUnevenRows false, every row has the same height.
                    _aboutListView = new ListView()
                    {
                        BackgroundColor = Color.White,
                        SeparatorColor = SharelinkApp.GetColor("ListSeparator"),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HasUnevenRows = false,
                        ItemTemplate = new AboutListViewItemTemplateSelector()
                        {
                            NormalLabelTemplate = new DataTemplate(typeof(AboutMenuItemCell)),
                            HyperlinkButtonTemplate = new DataTemplate(typeof(AboutHyperlinkItemCell))
                        }
                    };

                    // Returns early when no row is selected. Clearing SelectedItem removes the
                    // highlight and lets the same row be selected again. The command then runs
                    // with the item's Parameter; an item that is not a MenuItem, or one with a
                    // null Command, does nothing.
                    _aboutListView.ItemTapped += (object sender, ItemTappedEventArgs e) =>
                    {
                        if (_aboutListView.SelectedItem == null)
                        {
                            return;
                        }

                        var selected = e.Item as MenuItem;
                        ListViewAbout.SelectedItem = null;
                        selected?.Command?.Execute(selected?.Parameter);
                    };

                    // The binding path AboutItems is resolved against the page's BindingContext,
                    // which is the InfoViewModel passed to the constructor.
                    _aboutListView.SetBinding(ListView.ItemsSourceProperty, "AboutItems");
                }

                return _aboutListView;
            }
        }

        /// <summary>
        /// Hands the whole about layout to ContentPageBase, which places it in the lower 90 percent
        /// of the page.
        /// </summary>
        protected override View BottomView
        {
            get
            {
                return EntireLayout;
            }
        }

        /// <summary>
        /// Every item must be a MenuItem, because the cast result is used without a null check;
        /// IsHyperlink true picks the hyperlink template, anything else the normal one.
        /// </summary>
        internal class AboutListViewItemTemplateSelector : DataTemplateSelector
        {
            public DataTemplate NormalLabelTemplate { get; set; }

            public DataTemplate HyperlinkButtonTemplate { get; set; }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                if ((item as MenuItem).IsHyperlink) return HyperlinkButtonTemplate;

                return NormalLabelTemplate;
            }
        }
    }
}
