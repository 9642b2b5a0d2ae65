/*
 * Shows a transparent popup toast saying the device is connected, using the discovered device's
 * role and host name. The constructor builds a PopupToastViewModel and makes it the binding
 * context; the labels and image in the frame read its Title, Image, SubTitle and SubSubtitle
 * properties. The frame starts invisible. OnAppearing slides and fades it in, then removes the
 * page after five seconds through NavigationService. A tap on the background can also close it
 * earlier.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanterex.Forms;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class PopupToastPage : PopupPage
    {
        readonly IDiscoveredDeviceViewModel Vm;
        private PopupToastViewModel ViewModel;

        public PopupToastPage(IDiscoveredDeviceViewModel viewModel)
        {
            // Vm must be assigned before the next line runs, because GetSubTitle reads
            // Vm.Credentials.
            Vm = viewModel;
            // The subtitle is computed once here, so a later change to the role is not reflected
            // in the toast.
            ViewModel = new PopupToastViewModel($"Connected", GetSubTitle(), viewModel.Model.HostName);
            BindingContext = ViewModel;
            BackgroundColor = Color.Transparent;
            CloseWhenBackgroundIsClicked = true;
            Animation = new MoveAnimation(MoveAnimationOptions.Top, MoveAnimationOptions.Top);

            // Reading ContentFrame builds the frame on first access and caches it. OnAppearing
            // animates this same instance.
            Content = ContentFrame;
        }

        protected string GetSubTitle()
        {
            // Only Role.Tablet gets "an"; every other role gets "a". For Role.Tablet the text is
            // "You are connected as an Tablet to:", and the role name comes from the enum's
            // ToString.
            if (Vm.Credentials.Role == Data.Abstractions.Enums.Role.Tablet)
                return "You are connected as an " + Vm.Credentials.Role.ToString() + " to:";
            else
                return "You are connected as a " + Vm.Credentials.Role.ToString() + " to:";
        }

        /// <summary>
        /// Cache for ContentFrame; it stays null until the getter first runs.
        /// </summary>
        Frame _contentFrame;
        protected virtual Frame ContentFrame
        {
            get
            {
                if (_contentFrame == null)
                {
                    var Title = new SharelinkLabel()
                    {
                        TextColor = Color.LimeGreen,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.End,
                        FontAttributes = FontAttributes.Bold
                    };
                    Title.SetFontSize(NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium);

                    // The path "Title" is resolved against the BindingContext, the
                    // PopupToastViewModel set in the constructor.
                    Title.SetBinding(Label.TextProperty, "Title");

                    var imageSize = SharelinkApp.Size.GetSize(new List<double>() { 48, 48, 32, 32 });
                    var Image = new Image { Aspect = Aspect.AspectFit, WidthRequest = imageSize, HeightRequest = imageSize };
                    Image.SetBinding(Image.SourceProperty, "Image");

                    var NameContainer = new StackLayout()
                    {
                        Padding = 2,
                        Spacing = 15,
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                    };
                    NameContainer.Children.Add(Image);
                    NameContainer.Children.Add(Title);

                    var SubTitle = new SharelinkLabel()
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                    };
                    SubTitle.SetFontSize(NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium);

                    SubTitle.SetBinding(Label.TextProperty, "SubTitle");

                    // MiddleTruncation keeps the start and end of a long third line visible and
                    // elides the middle.
                    var SubSubtitle = new SharelinkLabel()
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        LineBreakMode = LineBreakMode.MiddleTruncation,
                        FontAttributes = FontAttributes.Bold
                    };
                    SubSubtitle.SetFontSize(NamedSize.Large, NamedSize.Large, NamedSize.Medium, NamedSize.Medium);

                    SubSubtitle.SetBinding(Label.TextProperty, "SubSubtitle");
                    var InnerStack = new StackLayout()
                    {
                        Padding = 0,
                        Spacing = 2,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,

                        Children = { NameContainer, SubTitle, SubSubtitle }
                    };

                    // Opacity 0 keeps the card hidden until OnAppearing fades it to 1. The frame
                    // itself is transparent with zero padding, and the inner white StackLayout
                    // draws the visible card.
                    _contentFrame = new Frame
                    {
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

                        Content = new StackLayout
                        {
                            Padding = SharelinkApp.Size.GetSize(new List<Thickness> { new Thickness(40, 20, 40, 20), new Thickness(40, 20, 40, 20), new Thickness(20, 10, 20, 10), new Thickness(20, 10, 20, 10) }),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = Lanterex.Forms.ViewExtensions.ResolveSize<double>(250, 250, 180, 180),
                            WidthRequest = 450,
                            BackgroundColor = Color.White,
                            Children = {InnerStack}
                        }
                    };
                }

                return _contentFrame;
            }
        }

        /// <summary>
        /// The method is async void, so nothing awaits it, and any exception thrown after the first
        /// await is not seen by the caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            //Remove popUp after 5 sec
            Device.StartTimer(TimeSpan.FromSeconds(5), () => {
                // Removal is posted to the main thread. Any exception from RemovePopupPageAsync is
                // caught and ignored.
                Device.BeginInvokeOnMainThread(async () => {
                    try
                    {
                        await NavigationService.RemovePopupPageAsync(this, true);
                    }
                    catch (Exception)
                    {
                    }
                });
                // Returning false stops the timer after its first tick, so removal is attempted
                // exactly once.
                return false;
            });

            uint animationSpeed = 400;

            // The slide (400 ms, spring easing) and the fade (250 ms) run together; this await
            // finishes when the longer slide ends.
            await Task.WhenAll(
                ContentFrame.TranslateTo(0, 0, animationSpeed, Easing.SpringOut),
                ContentFrame.FadeTo(1, 250)
            );

            // The scale step starts only after both the slide and the fade have completed.
            await Task.WhenAll(
                ContentFrame.ScaleTo(1.0f, 250)
            );
        }
    }
}
