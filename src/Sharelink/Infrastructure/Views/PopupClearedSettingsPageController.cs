/*
 * Shows a short message as a toast-like popup that moves in from the top, fades in, and closes
 * itself after five seconds. DisplayToastMessage is the only public member. It builds a private
 * PopupClearedSettingsPage and pushes it through NavigationService. That page builds its frame and
 * label lazily and caches them, so the constructor and OnAppearing work on the same instances.
 * Tapping outside the frame also closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;

using Sharelink.Infrastructure.Toolkit.Helpers;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Views.Controls;

using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public static class PopupClearedSettingsPageController
    {
        public static async Task DisplayToastMessage(string message)
        {
            // Awaits only the push. Closing happens later, from the page's own timer or from a
            // background tap.
            await NavigationService.PushPopupAsync(new PopupClearedSettingsPage(message), true);
        }
        private class PopupClearedSettingsPage : PopupPage
        {
            public PopupClearedSettingsPage(string message)
            {
                BackgroundColor = Color.Transparent;
                CloseWhenBackgroundIsClicked = true;
                // Entrance and exit both use the Top side, so the popup moves in from the top edge
                // and back out to it.
                Animation = new MoveAnimation(MoveAnimationOptions.Top, MoveAnimationOptions.Top);
                // Reading ContentFrame creates the frame, which in turn creates and caches
                // TextLabel. Setting the text on the next line therefore reaches that same cached
                // label.
                this.Content = ContentFrame;

                TextLabel.Text = message;
            }

            protected SharelinkLabel TextLabel
            {
                get
                {
                    // Built once and cached in _textLabel, so every read returns the same label
                    // that ContentFrame placed in its layout.
                    if (_textLabel == null)
                    {
                        _textLabel = new SharelinkLabel
                        {
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), new List<NamedSize>{
                        NamedSize.Medium, NamedSize.Medium, NamedSize.Small, NamedSize.Small
                    }),
                        };
                    }
                    return _textLabel;
                }
            }



            protected Frame ContentFrame
            {
                get
                {
                    // Created once and cached in _contentFrame. Opacity starts at 0, so the frame
                    // stays invisible until OnAppearing fades it in.
                    return _contentFrame ??
                            (_contentFrame = new Frame
                            {
                                Content = new StackLayout
                                {
                                    Padding = SharelinkApp.Size.GetSize(new List<Thickness>(){
                                        new Thickness(40, 20, 40, 20),
                                        new Thickness(40, 20, 40, 20),
                                        new Thickness(20, 10, 20, 10),
                                        new Thickness(20, 10, 20, 10)}),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 150, 150, 90, 90 }),
                                    WidthRequest = 450,
                                    BackgroundColor = Color.White,

                                    Children =
                                    {
                                        new StackLayout
                                        {
                                            Padding = 18,
                                            Spacing = 10,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,
                                            HorizontalOptions = LayoutOptions.CenterAndExpand,

                                            Children =
                                            {
                                                TextLabel
                                            },
                                        }
                                    },


                                },
                                Opacity = 0,
                                Padding = SharelinkApp.Size.GetSize((new List<Thickness>(){
                            new Thickness(00, 0, 0, 0),
                            new Thickness(00, 0, 0, 0),
                            new Thickness(0, 0, 0, 0),
                            new Thickness(0, 0, 0, 0)}
                            )),
                                HorizontalOptions = LayoutOptions.Center,

                                VerticalOptions = LayoutOptions.Start,
                                BackgroundColor = Color.Transparent,
                            });
                }
            }

            protected override async void OnAppearing()
            {
                base.OnAppearing();
                // The callback returns false, so the timer fires only once, five seconds after the
                // popup appears. The removal is posted to the main thread, where page navigation
                // runs.
                Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await NavigationService.RemovePopupPageAsync(this, true);
                    });
                    return false;
                });

                // The fade to full opacity takes 250 ms and the translation to the origin takes
                // 400 ms with a spring easing. WhenAll waits for the longer one, 400 ms, before
                // the scale step starts.
                await Task.WhenAll(ContentFrame.TranslateTo(0d, 0d, 400, Easing.SpringOut),
                                   ContentFrame.FadeTo(1, 250));
                await Task.WhenAll(ContentFrame.ScaleTo(1, 250));
            }

            /// <summary>
            /// Backing fields for the lazy TextLabel and ContentFrame getters. Each is null until
            /// its property is first read.
            /// </summary>
            private SharelinkLabel _textLabel;
            private Frame _contentFrame;
        }
    }
}
