/*
 * Builds a yellow warning banner from a caller-supplied title and message, and animates it in when
 * the popup page appears. The constructor stores the texts, the height set and the auto-remove
 * flag, then assigns Content from ContentFrame, which builds the layout on first access from those
 * stored fields and caches it. OnAppearing may start a five-second one-shot timer that removes the
 * page through NavigationService on the main thread. It then runs a slide and fade, followed by a
 * scale animation, all on that same cached Frame. The texts are assigned directly instead of
 * bound, so no BindingContext is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanterex.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Yellow warning banner with a fixed title and message, which closes itself only when
    /// autoRemove is set.
    /// </summary>
    public class PopupToastPage2 : PopupPage
    {
        /// <summary>
        /// Assigned only in the constructor and read in OnAppearing; when false, no removal timer
        /// is started.
        /// </summary>
        bool shouldAutoRemove = false;
        /// <summary>
        /// size holds four height values matching the four size entries used elsewhere; when null, the
        /// default is (90, 90, 75, 90). allowClickOff false keeps the banner when the background is
        /// tapped.
        /// </summary>
        public PopupToastPage2(string text, string title, bool autoRemove = false, Tuple<double, double, double, double> size = null, bool allowClickOff = true)
        {
            // A null size falls back to the default set, so callers can omit the argument; a
            // non-null tuple is used as given with no range checks, so (120, 120, 100, 100)
            // becomes the Grid's height set unchanged.
            if (size == null)
            {
                height = new Tuple<double, double, double, double>(90, 90, 75, 90);
            }
            else
            {
                height = size;
            }
            shouldAutoRemove = autoRemove;
            Message = text;
            TitleText = title;


            BackgroundColor = Color.Transparent;
            // With both allowClickOff and autoRemove false, nothing in this class closes the
            // banner.
            CloseWhenBackgroundIsClicked = allowClickOff;
            // Top for both arguments makes the page enter from and leave toward the top edge.
            Animation = new MoveAnimation(MoveAnimationOptions.Top, MoveAnimationOptions.Top);

            // ContentFrame reads height, Message and TitleText, so they must all be assigned
            // before this line.
            Content = ContentFrame;
        }

        readonly string Message;
        readonly string TitleText;
        readonly Tuple<double, double, double, double> height;

        Frame _contentFrame;
        protected virtual Frame ContentFrame
        {
            get
            {
                // The first access comes from the constructor, so OnAppearing later animates the
                // same Frame that was set as Content.
                if (_contentFrame == null)
                {
                    // Text is taken from TitleText once, at build time, so the title is fixed for
                    // the life of the page.
                    var Title = new SharelinkLabel()
                    {
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.End,
                        FontAttributes = FontAttributes.Bold,
                        Text = TitleText
                    };
                    Title.SetFontSize(NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium);

                    var NameContainer = new StackLayout()
                    {
                        Padding = 2,
                        Spacing = 15,
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                    };
                    NameContainer.Children.Add(Title);

                    var SubTitle = new SharelinkLabel()
                    {
                        TextColor = Color.Black,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        Text = Message
                    };
                    SubTitle.SetFontSize(NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium);

                    var InnerStack = new StackLayout()
                    {
                        Padding = 0,
                        Spacing = 2,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,

                        Children = { NameContainer, SubTitle }
                    };

                    // The icon sits in the fixed-width first column (48, 48, 36, 36), and the text
                    // takes the remaining star width.
                    var Image = new Image { Aspect = Aspect.AspectFit, Source = "warning_black.png" };

                    // The Grid carries the yellow background, and its height comes from the height
                    // tuple, whose four items are passed in order to ResolveSize; the default (90,
                    // 90, 75, 90) is used when no size was given.
                    var Grid = new Grid
                    {
                        ColumnSpacing = SharelinkApp.Size.GetSize(new List<double> { 32, 32, 18, 18 }),
                        ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition()
                            {
                                Width = new GridLength( SharelinkApp.Size.GetSize(new List<double> { 48, 48, 36, 36 }), GridUnitType.Absolute)
                            },
                            new ColumnDefinition()
                            {
                                Width = GridLength.Star
                            },

                        },
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(40, 20, 40, 20), new Thickness(40, 20, 40, 20), new Thickness(20, 10, 20, 10), new Thickness(20, 10, 20, 10) }),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = Lanterex.Forms.ViewExtensions.ResolveSize<double>(height.Item1, height.Item2, height.Item3, height.Item4),
                        BackgroundColor = Color.FromHex("#FFC200"),
                    };
                    // The icon goes in column 0 and the text stack in column 1, both in row 0; no
                    // RowDefinitions are declared, so both share a single row.
                    Grid.Children.Add(Image, 0, 0);
                    Grid.Children.Add(InnerStack, 1, 0);
                    // CornerRadius 0 gives square corners, and Opacity 0 hides the banner until
                    // the fade in OnAppearing runs; the zero padding lets the Grid fill the whole
                    // frame.
                    _contentFrame = new Frame
                    {
                        CornerRadius = 0,
                        Opacity = 0,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                                                          {
                                                          new Thickness(0, 0, 0, 0),
                                                          new Thickness(0, 0, 0, 0),
                                                          new Thickness(0, 0, 0, 0),
                                                          new Thickness(0, 0, 0, 0)
                                                          }),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        BackgroundColor = Color.Transparent,
                        Content = Grid
                    };
                }

                return _contentFrame;
            }
        }

        /// <summary>
        /// The timer is started before the animations are awaited, so the five seconds count from
        /// when the page appears, not from the end of the animation.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Without autoRemove the banner stays open until it is dismissed, for example by a
            // background tap.
            if (shouldAutoRemove)
            {
                //Remove popUp after 5 sec
                Device.StartTimer(TimeSpan.FromSeconds(5), () => {
                    // Removal is posted to the main thread, and the timer callback returns without
                    // waiting for it to finish.
                    Device.BeginInvokeOnMainThread(async () => {
                        try
                        {
                            // Errors are swallowed because the page may already have been removed
                            // by a background tap.
                            await NavigationService.RemovePopupPageAsync(this, true);
                        }
                        catch (Exception)
                        {
                        }
                    });
                    // Returning false makes this a one-shot timer.
                    return false;
                });
            }

            // This is the slide duration in milliseconds; the fade and scale use a fixed 250 ms
            // instead.
            uint animationSpeed = 400;

            // Slide and fade start together, and this await completes after the longer 400 ms
            // slide; the fade has already finished at 250 ms.
            await Task.WhenAll(
                ContentFrame.TranslateTo(0, 0, animationSpeed, Easing.SpringOut),
                ContentFrame.FadeTo(1, 250)
            );

            // The scale starts only after the slide and fade complete, so the full entrance takes
            // about 400 + 250 = 650 ms.
            await Task.WhenAll(
                ContentFrame.ScaleTo(1.0f, 250)
            );
        }
    }
}
