/*
 * Shows a small browser: back, forward and home buttons and an address entry above a WebView, with
 * a toolbar item that starts or stops sharing the supplied website view model. The entry and the
 * WebView are kept in step: WebView navigation writes the new URL into the entry, while completing
 * the entry or pressing home runs NavigateAsync, which normalizes the text before setting the
 * WebView source. Pressing the share item marks the site busy, refuses when four shares are
 * already active, then subscribes to SharingStatusChanged and calls Start; the status handler
 * clears IsBusy and drives the spinner and alerts. Leaving the page detaches the navigation
 * handler and calls Stop on the site.
 */
using System;
using Sharelink.Data.Abstractions.Enums;
using Xamarin.Forms;
using Shareable = Sharelink.Data.Abstractions.ViewModels.IShareableViewModel;
using Sharelink.Infrastructure.Views.Controls;
using System.Threading.Tasks;
using Sharelink.Infrastructure.Views.Converters;
using Lanterex.Platform;

namespace Sharelink.Infrastructure.Views
{
    public class InAppBrowserPage : BaseContentPage
    {
        /// <summary>
        /// The WebView and the address entry are both read by the navigation handlers, so they are
        /// held as fields rather than locals.
        /// </summary>
        WebView webView;
        Entry textBox;
        protected ToolbarItem ShareButton { get; set; }

        /// <summary>
        /// Spinner added last to the grid and spanning all of it, so it draws over the other
        /// controls while a start or stop is pending.
        /// </summary>
        protected ActivityIndicator BusyIndicator { get; set; }
        /// <summary>
        /// Website view model whose sharing is started and stopped; also the binding context of the
        /// share toolbar item.
        /// </summary>
        Data.Abstractions.ViewModels.IWebsiteViewModel site;
        public InAppBrowserPage(Data.Abstractions.ViewModels.IWebsiteViewModel _site) : base(false)
        {
            Title = "Share Website";
            // The first row holds the back, forward and home buttons plus the address entry, and
            // the WebView goes in the row below it.
            Grid headerLayout = new Grid
            {
                Padding = new Thickness(2),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition(),
                    new RowDefinition()
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                }
            };
            // Every GetSize call here chooses from the same four values (40, 40, 32, 32), so the
            // header row and the three button columns match in size; column 3 is a star column and
            // takes the remaining width for the entry.
            headerLayout.RowDefinitions[0].Height = new GridLength(SharelinkApp.Size.GetSize(new System.Collections.Generic.List<double> { 40, 40, 32, 32 }), GridUnitType.Absolute);
            headerLayout.RowDefinitions[1].Height = GridLength.Auto;
            headerLayout.ColumnDefinitions[0].Width = new GridLength(SharelinkApp.Size.GetSize(new System.Collections.Generic.List<double> { 40, 40, 32, 32 }), GridUnitType.Absolute);
            headerLayout.ColumnDefinitions[1].Width = new GridLength(SharelinkApp.Size.GetSize(new System.Collections.Generic.List<double> { 40, 40, 32, 32 }), GridUnitType.Absolute);
            headerLayout.ColumnDefinitions[2].Width = new GridLength(SharelinkApp.Size.GetSize(new System.Collections.Generic.List<double> { 40, 40, 32, 32 }), GridUnitType.Absolute);
            headerLayout.ColumnDefinitions[3].Width = GridLength.Star;
            BusyIndicator = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            this.site = _site;

            textBox = new Entry
            {
                Placeholder = "https://www.sharehome.example",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The entry starts with the same text as its placeholder, and that text is also the
            // WebView's first source.
            textBox.Text = "https://www.sharehome.example";

            webView = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = textBox.Text,
            };
            webView.Navigating += webviewNavigating;

            // Pressing return navigates from the entry's text; an empty string is ignored and
            // nothing happens.
            textBox.Completed += async (sender, e) =>
            {
                if (textBox.Text != string.Empty)
                {
                    await NavigateAsync();
                }
            };


            var btnback = new Button()
            {
                ImageSource = "icn_share_website_backward.png",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // IsEnabled follows the WebView's CanGoBack, so the back button is greyed out until
            // there is history to go back to.
            btnback.SetBinding(Button.IsEnabledProperty, new Binding("CanGoBack", BindingMode.TwoWay, source: this.webView));

            btnback.Clicked += (object sender, EventArgs e) =>
            {
                this.webView.GoBack();
            };

            var btnhome = new Button()
            {
                ImageSource = "icn_share_website_home.png",
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };

            // Home puts the start address back into the entry and then goes through the same
            // NavigateAsync path as typed input.
            btnhome.Clicked += async (s, e) =>
            {
                textBox.Text = "https://www.sharehome.example";
                await NavigateAsync();
            };

            var btnfwd = new Button()
            {
                ImageSource = "icn_share_website_forward.png",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Like the back button, enabled only while the WebView reports CanGoForward.
            btnfwd.SetBinding(Button.IsEnabledProperty, new Binding("CanGoForward", BindingMode.TwoWay, source: this.webView));

            btnfwd.Clicked += (object sender, EventArgs e) =>
            {
                this.webView.GoForward();
            };

            // The Text is bound to site.IsSharing through BooleanToActiveTextConverter, and the
            // click handler starts sharing only when the Text is exactly "Share"; any other text
            // means stop.
            ShareButton = new ToolbarItem
            {
                BindingContext = site,
                Priority = 0
            };
            ShareButton.SetBinding(MenuItem.TextProperty, nameof(site.IsSharing), BindingMode.TwoWay, new BooleanToActiveTextConverter());
            ShareButton.Clicked += async (s, e) =>
            {
                // IsBusy is checked and set before any awaited work, so repeated clicks are
                // ignored while a start or stop is still running.
                if (site is null)
                    return;
                if (site.IsBusy) return;
                site.IsBusy = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    BusyIndicator.IsRunning = true;
                    BusyIndicator.IsEnabled = true;
                });
                if (string.Compare(ShareButton.Text, "Share") == 0)
                {
                    // Example: with GlobalShareCount at 3 the start goes ahead; at 4 or more the
                    // spinner is stopped, a message box explains the limit and IsBusy is cleared
                    // before returning.
                    if (site.Parent.Parent.GlobalShareCount >= 4)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            BusyIndicator.IsRunning = false;
                            BusyIndicator.IsEnabled = false;
                        });
                        Sharelink.Plugin.Utility.CrossUtility.Current.ShowMessageBox("Cannot Share Content", "Only 4 contents are allowed to be shared concurrently in a presentation.\n\nStop a shared content first before starting a new one.", "", "");
                        site.IsBusy = false;
                        return;
                    }
                    // The handler is attached before Start so that a status raised during Start is
                    // not missed; it stays attached after Started so that a later Stopped still
                    // reaches it.
                    site.SharingStatusChanged += Site_SharingStatusChanged;
                    await site.Start();
                }
                else
                {
                    // The spinner is hidden only after the awaited Stop has finished.
                    await site.Stop();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BusyIndicator.IsRunning = false;
                        BusyIndicator.IsEnabled = false;
                    });
                }

            };
            ToolbarItems.Add(ShareButton);
            headerLayout.Children.Add(btnback, 0, 1, 0, 1);
            headerLayout.Children.Add(btnfwd, 1, 2, 0, 1);
            headerLayout.Children.Add(btnhome, 2, 3, 0, 1);
            headerLayout.Children.Add(textBox, 3, 4, 0, 1);
            headerLayout.Children.Add(webView, 0, 4, 1, 3);
            headerLayout.Children.Add(BusyIndicator, 0, 4, 0, 3);
            Content = headerLayout;

        }

        /// <summary>
        /// Copies each navigation target into the entry on the main thread; about:blank is skipped
        /// so the entry keeps the last real address.
        /// </summary>
        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            CrossDevice.Current.BeginInvokeOnMainThread(() =>
            {
                if (e.Url != "about:blank")
                    textBox.Text = e.Url;
            });

        }

        /// <summary>
        /// Stopped and Prohibited both show the "Sharing Failed" alert through Site_ShareTimeout
        /// and detach the handler; Started switches the button text but keeps the handler attached;
        /// Failed only detaches the handler and clears IsBusy. Any other status value has no
        /// effect.
        /// </summary>
        private void Site_SharingStatusChanged(object sender, Sharelink.Data.Abstractions.Enums.SharingStatus e)
        {
            if (e == SharingStatus.Stopped)
            {
                site.SharingStatusChanged -= Site_SharingStatusChanged;
                Site_ShareTimeout(sender, EventArgs.Empty);
                site.IsBusy = false;
                return;
            }
            
            if (e == SharingStatus.Started)
            {
                Site_ScreenShareStarted(sender, EventArgs.Empty);
                site.IsBusy = false;
                return;
            }

            if (e == SharingStatus.Prohibited)
            {
                Site_ShareTimeout(sender, EventArgs.Empty);
                site.SharingStatusChanged -= Site_SharingStatusChanged;
                site.IsBusy = false;
                return;
            }

            if(e == SharingStatus.Failed)
            {
                site.SharingStatusChanged -= Site_SharingStatusChanged;
                site.IsBusy = false;
                return;
            }
        }

        /// <summary>
        /// Runs on the main thread because it shows an alert and changes spinner state; it can be
        /// raised from status callbacks.
        /// </summary>
        private void Site_ShareTimeout(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingUtils.SendAlert("Sharing Failed", "Please try again.");
                BusyIndicator.IsRunning = false;
                BusyIndicator.IsEnabled = false;
            });
        }

        /// <summary>
        /// Sets the text directly to "Stop Sharing", which is not "Share", so the next click of the
        /// item takes the stop branch.
        /// </summary>
        private void Site_ScreenShareStarted(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ShareButton.Text = "Stop Sharing";
                BusyIndicator.IsRunning = false;
                BusyIndicator.IsEnabled = false;
            });
        }
        private async Task NavigateAsync()
        {

            string URLString = textBox.Text;

            // Check if URL is well formed
            if (Uri.IsWellFormedUriString(URLString, UriKind.Absolute))
            {
                webView.Source = URLString;
            }
            else
            {
                if (URLString.Contains("."))
                {
                    URLString = URLString.Replace("https", "").Replace("http", "").Replace("://", "").Replace("www.", "");
                    URLString = "http://www." + URLString;
                    textBox.Text = URLString;
                }
                else
                {
                    URLString = URLString.Replace("https", "").Replace("http", "").Replace("://", "");
                    URLString = "http://www." + URLString + ".com";
                    textBox.Text = URLString;
                }
            }
            try
            {
                if (Uri.IsWellFormedUriString(URLString, UriKind.Absolute))
                {
                    try
                    {
                        textBox.Text = URLString;
                        webView.Source = URLString;
                    }
                    catch (Exception e)
                    {
                        Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Error(e);
                    }
                }
                else
                {
                    Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Error("Invalid Url entered.");
                    await DisplayAlert("Alert", "Invalid URL", "Edit URL");
                }
            }
            catch
            {
                Sharelink.Plugin.Utility.CrossUtility.Current.DebugLogger.Error("Website does not exists.");
            }
            await Task.Delay(1);
        }

        /// <summary>
        /// The Navigating handler is removed before the page goes away, and Stop is called without
        /// awaiting, so the page does not wait for the stop to finish.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (webView != null)
            {
                webView.Navigating -= webviewNavigating;
            }

            site.Stop();
        }
    }
}
