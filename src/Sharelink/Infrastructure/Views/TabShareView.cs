/*
 * Builds the share tab's screen and handles its actions. It lays out a cached grid with share
 * buttons for screen mirroring, image or video, camera and website, plus a stop-presenting button
 * and an HDMI section. Each control is bound to the share option whose ShareableType matches it.
 * InitializeView sets Vm first, because every builder and handler reads it, then reads
 * MainContents to create the controls and subscribes to stream-player status and connection-closed
 * messages. The click handlers share Vm.IsBusy to block overlapping actions and show BusyPage or,
 * for a camera upload, BusyProgressBarPage, which any of three handlers may remove.
 */
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

using Image = Xamarin.Forms.Image;
using ImageButton = Lanterex.Forms.Controls.ImageButton;
using ViewExtensions = Lanterex.Forms.ViewExtensions;
using Platform = Lanterex.Platform.Abstractions.Platform;
using Permission = Lanterex.Platform.Abstractions.Permission;
using PermissionStatus = Lanterex.Platform.Abstractions.PermissionStatus;
using Lanterex.Forms;
using Lanterex.Forms.Controls;
using Lanterex.Platform;
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions.Media;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Media;
using Sharelink.Plugin.Utility;
using System.Linq;
using System;
using System.Collections.Generic;
using Sharelink.Data.Abstractions.Enums;
using static Sharelink.Data.Abstractions.Dialogs;
using System.Threading.Tasks;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// A tab view whose content is built in InitializeView rather than in the constructor. Most
    /// controls are created on first read of their property and then kept in a backing field.
    /// </summary>
    class TabShareView : TabOptionViewBase
    {
        /// <summary>
        /// Computed once, when the type is first used, from four candidate sizes. It is the badge
        /// width for the circular badges on the image, camera and website buttons. The mirror
        /// button passes its own wider value instead.
        /// </summary>
        internal static double defaultBadgeSize = ViewExtensions.ResolveSize<double>(44, 44, 28, 28);

        /// <summary>
        /// Only the fill options are set here. Content stays empty until InitializeView runs,
        /// because the builders need Vm, which is not yet set.
        /// </summary>
        public TabShareView() : base()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        /// <summary>
        /// Backing fields for the share buttons. Each is null until its property getter first runs,
        /// and after that the same instance is returned, so bindings and Clicked handlers are
        /// attached only once.
        /// </summary>
        ImageButton _shareImageButton2;
        ImageButton _mirrorScreenButton2;
        ImageButton _shareCameraButton2;
        ImageButton _shareWebsiteButton2;

        /// <summary>
        /// Backing field for the stop button. StopPresentingButton2 creates it, and the stack
        /// layout in MainContents places it.
        /// </summary>
        ImageButton _stopPresentingButton2;

        /// <summary>
        /// The ON and OFF buttons recolour each other through PropertyChanged handlers. The handler
        /// in HdmiOnButton2 writes to _hdmiOffButton2, so the OFF button must exist before HDMI
        /// property changes arrive. HdmiButtonsLayout ensures this by reading HdmiOffButton2 before
        /// HdmiOnButton2.
        /// </summary>
        ImageButton _hdmiOnButton2;
        ImageButton _hdmiOffButton2;
        ImageButton _hdmiFullscreenButton2;

        /// <summary>
        /// Parts of the HDMI help row. The label and image are set out side by side, and the
        /// transparent button lies over the image to catch taps.
        /// </summary>
        Grid _hdmiInstructionsLayout;
        SharelinkLabel _hdmiInstructionsLabel;
        Image _hdmiInstructionsImage;
        SharelinkImageButton _hdmiInstructionsButton;

        /// <summary>
        /// The HDMI button grid. SetHdmiSectionVisibility fades it together with
        /// _hdmiInstructionsLayout.
        /// </summary>
        Grid _hdmiButtonsLayout;

        /// <summary>
        /// Root grid returned by MainContents. It stays null until InitializeView reads that
        /// property.
        /// </summary>
        Grid _mainContents;

        /// <summary>
        /// Progress popup for a camera photo upload, set only in OnShareCameraClick. Three handlers
        /// (upload completed, dialog hidden, connection closed) can remove it and set it back to
        /// null. The two that also clear Vm.IsBusy first check that it is not null.
        /// </summary>
        PopupBusyProgressBarPage BusyProgressBarPage;

        /// <summary>
        /// Order matters here: Vm is needed by BusyPage and by every control builder reached
        /// through MainContents, so it is assigned first.
        /// </summary>
        public override void InitializeView()
        {
            // Takes the first tab that implements IShareContentTabViewModel. Vm is null if there
            // is none, and every builder below dereferences it.
            Vm = ParentVm.TabCollection.Where(p => p is IShareContentTabViewModel).FirstOrDefault() as IShareContentTabViewModel;
            
            // The popup that OnSharingStatusChanged and ViewAndShareMedia push and remove. It is
            // bound to Vm and shows a fixed progress text.
            BusyPage = new PopupBusyIndicatorPage(Vm, new ProgressBusyMessage { Text = "Sharing..." });

            // Reading MainContents builds the whole control tree, including the HDMI layouts, so
            // this must come before SetHdmiSectionVisibility.
            Content = MainContents;

            // Reports from the session's stream player arrive here. Only a status other than ok
            // leads to any action.
            Locator.Current.SessionParent.OnStreamPlayerStatusChanged += SessionParent_OnStreamPlayerStatusChanged;

            // This registration is removed in OnConnectionStatus, so a closed connection is
            // handled only once per InitializeView.
            CrossMessaging.Current.Register<ConnectionClosedMessage>(this, m => OnConnectionStatus(m.ConnectStatus));

            // Runs after MainContents has built the HDMI layouts. Passing false gives a 1 ms fade,
            // so the HDMI section opens in its correct opacity without an animation on first show.
            SetHdmiSectionVisibility(false);
        }

        /// <summary>
        /// Handles a failed stream. For example, a status other than ok with StreamId 12 first
        /// awaits a DeleteStream message for the device's connection id and stream 12, and then
        /// queues the "Unable to Share" box. Because the method is async void, an exception from
        /// SendMessage is not returned to the event raiser, and the box is then not shown.
        /// </summary>
        async void SessionParent_OnStreamPlayerStatusChanged(object sender, IStreamPlayerStatusChangedEventArg e)
        {
            // Status is a long, so the enum is cast to long before the comparison.
            if (e.Status != (long)StreamPlayerStatus.ok)
            {
                // A stream id of 0 is treated as no stream, so a delete request is sent only for a
                // real stream id. The alert below is shown either way.
                if (e.StreamId != 0)
                    await ParentVm.SendMessage(MessageCenter.Message.DeleteStream(Vm.DiscoveredDevice.ConnectionID, e.StreamId));

                // The handler may run off the UI thread, so the message box is shown on it.
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    // e.Message is upper-cased without a null check, so a failure status must come
                    // with a message.
                    CrossUtility.Current.ShowMessageBox("Unable to Share", Text.UnableToShareMessage(e.Status, e.Message.ToUpper()));
                });
            }
        }


        /// <summary>
        /// The share tab view model found in InitializeView. Only this class can set it, so it does
        /// not change after that call.
        /// </summary>
        protected IShareContentTabViewModel Vm { get; private set; }

        /// <summary>
        /// A grid of eight rows and two columns. Row 0 holds the subtitle. Row 1 holds mirror
        /// (left) and image (right). Row 2 holds camera and, off Android, website. Row 3 is a
        /// spacer, row 4 holds stop presenting, row 5 the HDMI help text and row 6 the HDMI
        /// buttons. Row 7 is a fixed empty strip at the bottom.
        /// </summary>
        Grid MainContents
        {
            get
            {
                // The tree is built lazily on first access and then reused. Each child property
                // also caches its control, so the same instances are returned every time.
                if (_mainContents == null)
                {
                    // Its BindingContext is the tab view model itself, not a share option, so
                    // "SubTitle" is looked up on Vm.
                    var subTitleLabel = new SharelinkLabel
                    {
                        BindingContext = Vm,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(SharelinkLabel), new List<NamedSize> { NamedSize.Large, NamedSize.Medium, NamedSize.Micro, NamedSize.Micro }),
                        TextColor = SharelinkApp.GetColor("PrimaryText"),
                        FontAttributes = FontAttributes.Italic,
                    };
                    // Xamarin.Forms does not throw for a path that does not exist. The label would
                    // just stay blank.
                    subTitleLabel.SetBinding(Label.TextProperty, "SubTitle");

                    // With two star columns, each share button column gets half of the width left
                    // after the horizontal padding. Rows 0, 3, 4 and 7 have fixed heights taken
                    // from the size lists, and rows 1, 2, 5 and 6 size to their content.
                    _mainContents = new Grid
                    {
                        RowSpacing = 1,
                        ColumnSpacing = 1,
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(85, 0, 85, 0),
                            new Thickness(75, 0, 75, 0),
                            new Thickness(20, 0, 20, 0),
                            new Thickness(20, 0, 20, 0)
                        }),
                        BackgroundColor = SharelinkApp.GetColor("PrimaryDark"),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColumnDefinitions = {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star },
                        },
                        RowDefinitions = {
                            new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 50, 50, 34, 34 }), GridUnitType.Absolute), },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 40, 40, 1, 1 }), GridUnitType.Absolute) },
                            new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 68, 68, 40, 40 }), GridUnitType.Absolute) },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 5, 5, 5, 5 }), GridUnitType.Absolute) }, // empty
                        },
                    };

                    // Wraps the stop button so its horizontal padding insets it from the grid
                    // edges, while the button itself fills the rest of the width.
                    var stopPresentingLayout = new StackLayout
                    {
                        Padding = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(18.5, 0, 18.5, 0),
                            new Thickness(18.5, 0, 18.5, 0),
                            new Thickness(11, 0, 11, 0),
                            new Thickness(11, 0, 11, 0)
                        }),
                        Margin = 0,
                        Spacing = 0,
                        Children = {
                            StopPresentingButton2,
                        }
                    };

                    // Spans columns 0-2 (both columns) on row 0. Rows 3, 4, 5 and 6 span both
                    // columns in the same way.
                    _mainContents.Children.Add(subTitleLabel, 0, 2, 0, 1);

                    // Grid.Children.Add(view, column, row): column 0, row 1.
                    _mainContents.Children.Add(MirrorScreenButton2, 0, 1);
                    // Column 1 of the same row, so mirror and image sit side by side.
                    _mainContents.Children.Add(ShareImageButton2, 1, 1);

                    // Column 0, row 2. Column 1 of this row holds the website button where it is
                    // added.
                    _mainContents.Children.Add(ShareCameraButton2, 0, 2);

                    // The website button is added on every platform except Android, so row 2
                    // column 1 stays empty there. OnShareWebsiteClick opens its browser only on
                    // iOS.
                    if (CrossDeviceInfo.Current.Platform != Lanterex.Platform.Abstractions.Platform.Android)
                    {
                        // Creating the button here also subscribes OnShareWebsiteClick. On Android
                        // the getter is never read, so the button is never created.
                        _mainContents.Children.Add(ShareWebsiteButton2, 1, 2);
                    }

                    // A transparent spacer in row 3. It creates vertical space, whose height
                    // depends on the size tier, between the share buttons and stop presenting.
                    _mainContents.Children.Add(GetBox(), 0, 2, 3, 4);
                    // The four-argument form is left, right, top, bottom, so this fills columns 0
                    // to 1 of row 4.
                    _mainContents.Children.Add(stopPresentingLayout, 0, 2, 4, 5);

                    // Reading HdmiInstructionsLayout also subscribes to the HDMI view model's
                    // events, if there is one.
                    _mainContents.Children.Add(HdmiInstructionsLayout, 0, 2, 5, 6);

                    // Reading HdmiButtonsLayout creates the OFF, ON and fullscreen buttons in that
                    // order.
                    _mainContents.Children.Add(HdmiButtonsLayout, 0, 2, 6, 7);
                }

                // On later reads, the cached grid is returned without any control being rebuilt.
                return _mainContents;
            }
        }

        /// <summary>
        /// Returns a new BoxView on each call, because a view can belong to only one parent.
        /// </summary>
        BoxView GetBox()
        {
            // The transparent colour keeps it invisible, while the fill options let it take the
            // whole height of its fixed row.
            return new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
            };
        }

        /// <summary>
        /// Static and shared by the stop button and GetStandardShareButton. Each call makes a new
        /// GradientBackground, so no two buttons hold the same instance.
        /// </summary>
        static Lanterex.Forms.Controls.GradientBackground GetBackground()
        {
            // Builds the GradientBackground from two three-colour gradients.
            return GradientBackground.Create(
                Gradient.Create(Color.FromHex("#3381D6"), Color.FromHex("#0062CC"), Color.FromHex("#0058B8")),
                Gradient.Create(Color.FromHex("#0058B8"), Color.FromHex("#004A99"), Color.FromHex("#0058B8")));
        }

        /// <summary>
        /// Cache behind HdmiVM. Locals with the same name in HdmiOnButton2 and HdmiOffButton2
        /// shadow this field, so those getters never fill it. Only the HdmiVM getter does.
        /// </summary>
        IHdmiViewModel hdmiVm;
        /// <summary>
        /// Several builders (the help label, the button grid and the ON and OFF buttons) repeat the
        /// same ShareOptions query instead of reading this property. They reach the same object
        /// only while ShareOptions still returns the same first HdmiWindow entry.
        /// </summary>
        IHdmiViewModel HdmiVM
        {
            get
            {
                // Cached after the first lookup. The Hdmi option is matched by ShareableType, and
                // a missing option or one that is not an IHdmiViewModel leaves this null, so every
                // later access searches again. The HDMI section members check HdmiVM for null
                // before reading it.
                return hdmiVm ?? (hdmiVm = Vm.ShareOptions
                    .Where(s => s.ShareableType == ShareActionType.HdmiWindow).FirstOrDefault() as IHdmiViewModel);
            }
        }

        /// <summary>
        /// A two-column row with the "Present from …" label on the left and the help icon, covered
        /// by a tap button, on the right.
        /// </summary>
        Grid HdmiInstructionsLayout
        {
            // The whole row is built once. Later reads return the cached grid without subscribing
            // again.
            get
            {
                // Also reached from SetHdmiSectionVisibility, but MainContents normally builds it
                // first, during InitializeView.
                if (_hdmiInstructionsLayout == null)
                {
                    // These subscriptions are added only once, because they sit inside the null
                    // check on the cached layout. If the layout were rebuilt, each dialog and
                    // visibility change would raise the handlers twice.
                    if (this.HdmiVM != null)
                    {
                        // Each ShowHdmiDialog event opens the unsupported-signal prompt in
                        // HdmiVM_ShowHdmiDialog.
                        this.HdmiVM.ShowHdmiDialog += HdmiVM_ShowHdmiDialog;
                        // Each change re-runs SetHdmiSectionVisibility with the default one-second
                        // fade.
                        this.HdmiVM.IsHdmiButtonsVisibleChanged += HdmiVM_IsHdmiButtonsVisibleChanged;
                    }

                    // If HdmiVM is null, the grid has no BindingContext, so its IsEnabled binding
                    // does not apply. The section is then kept hidden only by the fade to opacity
                    // 0.
                    _hdmiInstructionsLayout = new Grid
                    {
                        BindingContext = HdmiVM,
                        IsClippedToBounds = true,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,

                        ColumnDefinitions = 
                        {
                            new ColumnDefinition
                            {
                                // The Auto column takes the label's width. The second column is
                                // fixed to the same size list as the help image, so the icon fills
                                // it exactly.
                                Width = GridLength.Auto
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 24, 24, 14, 14 }), GridUnitType.Absolute)
                            }
                        },
                    };

                    // The label sets its own BindingContext, from the same ShareOptions query as
                    // HdmiVM.
                    _hdmiInstructionsLayout.Children.Add(HdmiInstructionsLabel, 0, 0);
                    // Added before the button at the same cell, so it is drawn underneath it.
                    _hdmiInstructionsLayout.Children.Add(HdmiInstructionsImage, 1, 0);
                    // The transparent button shares cell (1,0) with the help image and is added
                    // after it, so it lies on top and takes the tap. The image shows through
                    // because the button has no text or background.
                    _hdmiInstructionsLayout.Children.Add(HdmiInstructionsButton, 1, 0);
                    
                    // Besides the fade, the layout is disabled whenever IsHdmiButtonsVisible is
                    // false. A section faded to opacity 0 would otherwise still take taps on its
                    // hidden help button.
                    _hdmiInstructionsLayout.SetBinding(VisualElement.IsEnabledProperty, "IsHdmiButtonsVisible");
                }

                // Returns the cached grid. SetHdmiSectionVisibility then changes only its opacity.
                return _hdmiInstructionsLayout;
            }
        }

        /// <summary>
        /// Ignores the sender and arguments. SetHdmiSectionVisibility reads IsHdmiButtonsVisible
        /// again, so the fade goes to whatever value the property holds when the handler runs.
        /// </summary>
        void HdmiVM_IsHdmiButtonsVisibleChanged(object sender, EventArgs e)
        {
            // Runs with bAnimate at its default of true, so changes after the first show fade over
            // one second.
            SetHdmiSectionVisibility();
        }

        /// <summary>
        /// Fades both HDMI grids together. They reach opacity 1 only when an HDMI option exists and
        /// IsHdmiButtonsVisible is true, and opacity 0 in every other case. For example,
        /// visible=false with animation fades both to 0 over 1000 ms.
        /// </summary>
        void SetHdmiSectionVisibility(bool bAnimate = true)
        {
            // The duration is in milliseconds: 1000 gives a one-second fade, and 1 makes the
            // change effectively immediate. It is never 0.
            var dur = (uint)(bAnimate ? 1000 : 1);

            // A missing HDMI option goes to the else branch, so the section stays hidden.
            if (HdmiVM != null && HdmiVM.IsHdmiButtonsVisible)
            {
                // FadeTo returns a Task that is not awaited. Both fades run at the same time, and
                // the method returns before they finish.
                HdmiInstructionsLayout.FadeTo(1, dur, Easing.Linear);
                HdmiButtonsLayout.FadeTo(1, dur, Easing.Linear);
            }
            else
            {
                // Opacity 0 does not disable input. The IsEnabled bindings on both grids stop taps
                // while the section is hidden.
                HdmiInstructionsLayout.FadeTo(0, dur, Easing.Linear);
                HdmiButtonsLayout.FadeTo(0, dur, Easing.Linear);
            }
        }

        /// <summary>
        /// A centred italic label whose text is the HDMI name inserted into a format string.
        /// </summary>
        SharelinkLabel HdmiInstructionsLabel
        {
            get
            {
                // Built once. The binding below is set only on this first creation.
                if (_hdmiInstructionsLabel == null)
                {
                    // The BindingContext comes from its own ShareOptions query, so the label shows
                    // a name only when an HdmiWindow option that implements IHdmiViewModel exists.
                    _hdmiInstructionsLabel = new SharelinkLabel
                    {
                        BindingContext = Vm.ShareOptions
                                .Where(s => s.ShareableType == ShareActionType.HdmiWindow).FirstOrDefault() as IHdmiViewModel,

                        FontAttributes = FontAttributes.Italic,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(SharelinkLabel), new List<NamedSize> { NamedSize.Medium, NamedSize.Medium, NamedSize.Micro, NamedSize.Micro }),
                        TextColor = SharelinkApp.GetColor("PrimaryText"),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        LineBreakMode = LineBreakMode.WordWrap,
                    };
                    // stringFormat is applied to the bound value. For example, HdmiName "Room A"
                    // shows as "Present from Room A".
                    _hdmiInstructionsLabel.SetBinding(
                        Label.TextProperty,
                        "HdmiName",
                        stringFormat: "Present from {0}");
                }

                // Cached, so the parent grid and this property refer to one instance.
                return _hdmiInstructionsLabel;
            }
        }

        /// <summary>
        /// The help icon drawn under HdmiInstructionsButton.
        /// </summary>
        Image HdmiInstructionsImage
        {
            get
            {
                // The ?? creates the image on the first read only. Width and height use the same
                // size list as the grid column that holds it.
                return _hdmiInstructionsImage ?? (_hdmiInstructionsImage = new Image
                {
                    Source = ImageSource.FromFile("help.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,

                    WidthRequest = SharelinkApp.Size.GetSize(new List<double> { 24, 24, 14, 14 }),
                    HeightRequest = SharelinkApp.Size.GetSize(new List<double> { 24, 24, 14, 14 }),
                });
            }
        }

        /// <summary>
        /// An invisible tap target over the help icon, in the same cell.
        /// </summary>
        SharelinkImageButton HdmiInstructionsButton
        {
            get
            {
                // The Clicked handler is attached only while the button is being created, so a tap
                // shows the help box once.
                if (_hdmiInstructionsButton == null)
                {
                    // Empty text and a transparent background leave the image below fully visible,
                    // while FillAndExpand makes the whole cell tappable.
                    _hdmiInstructionsButton = new SharelinkImageButton("")
                    {
                        Text = string.Empty,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };
                    // The help text is fixed. It does not depend on the HDMI view model or on the
                    // connection state.
                    _hdmiInstructionsButton.Clicked += (s, e) =>
                    {
                        CrossUtility.Current.ShowMessageBox(
                            "Present from HDMI Input",
                            "Present from HDMI by plugging your source into the ShareLink Pro HDMI cable and activate from this screen.\n\nSwitch to fullscreen mode for unsupported signals.",
                            "CLOSE",
                            "");
                    };
                }

                // Cached, so the layout holds the same button that carries the handler.
                return _hdmiInstructionsButton;
            }
        }

        /// <summary>
        /// Two rows by three columns. Row 0 holds the name label, OFF and ON. Row 1 holds
        /// FULLSCREEN across columns 1 and 2, and column 0 of row 1 stays empty.
        /// </summary>
        Grid HdmiButtonsLayout
        {
            get
            {
                // Everything inside, including the IsEnabled binding, is set up only on the first
                // read.
                if (_hdmiButtonsLayout == null)
                {
                    // The same value serves as both row and column spacing, so the gaps between
                    // the buttons are even.
                    var mainSectionSpacing = SharelinkApp.Size.GetSize(new List<double> { 15, 15, 8, 8 });

                    // The label is created through SharelinkApp.Labels and given the grid as its
                    // parent here, so it takes on the grid's BindingContext.
                    var nameLabel = SharelinkApp.Labels.GetLabel("HdmiName", Color.White, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Small, NamedSize.Medium));
                    nameLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    nameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                    nameLabel.VerticalTextAlignment = TextAlignment.Center;
                    nameLabel.HorizontalTextAlignment = TextAlignment.Center;
                    // TailTruncation cuts a long name with an ellipsis on one line instead of
                    // wrapping it in the Auto column.
                    nameLabel.LineBreakMode = LineBreakMode.TailTruncation;

                    // Its BindingContext is the HDMI option, and the fullscreen button, which has
                    // none of its own, inherits it. With no such option, all bindings in the grid
                    // stay unapplied.
                    _hdmiButtonsLayout = new Grid
                    {
                        Padding = new Thickness(0),
                        Margin = 0,
                        BindingContext = Vm.ShareOptions
                                .Where(s => s.ShareableType == ShareActionType.HdmiWindow).FirstOrDefault() as IHdmiViewModel,
                        BackgroundColor = Color.Transparent,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        RowSpacing = mainSectionSpacing,
                        ColumnSpacing = mainSectionSpacing,
                        RowDefinitions =
                        {
                            new RowDefinition{
                                // Both rows use one size list, so the ON/OFF row and the
                                // FULLSCREEN row are the same height.
                                Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 65, 65, 38, 38 }), GridUnitType.Absolute)
                            },
                            new RowDefinition{
                                Height = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 65, 65, 38, 38 }), GridUnitType.Absolute)
                            },
                        },
                        ColumnDefinitions = 
                        {
                            new ColumnDefinition
                            {
                                // The name column is Auto, so a short name leaves the two fixed
                                // button columns in place.
                                Width = GridLength.Auto
                            },

                            new ColumnDefinition
                            {
                                Width = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 155, 155, 95, 95 }), GridUnitType.Absolute)
                            },

                            new ColumnDefinition
                            {
                                Width = new GridLength(SharelinkApp.Size.GetSize(new List<double> { 155, 155, 95, 95 }), GridUnitType.Absolute)
                            },
                        },
                    };
                    
                    // Column 0, row 0.
                    _hdmiButtonsLayout.Children.Add(nameLabel, 0, 0);
                    // The OFF button is created before the ON button. This order lets the ON
                    // button's PropertyChanged handler, which also recolours the OFF button, find
                    // it already set.
                    _hdmiButtonsLayout.Children.Add(HdmiOffButton2, 1, 0);
                    // Column 2, row 0, to the right of OFF.
                    _hdmiButtonsLayout.Children.Add(HdmiOnButton2, 2, 0);

                    // Large screen mode button
                    _hdmiButtonsLayout.Children.Add (HdmiFullscreenButton2, 1, 3, 1, 2);

                    // Same rule as the instructions layout: a faded-out button grid also becomes
                    // non-interactive.
                    _hdmiButtonsLayout.SetBinding(VisualElement.IsEnabledProperty, "IsHdmiButtonsVisible");
                }

                // Returns the grid that SetHdmiSectionVisibility fades.
                return _hdmiButtonsLayout;
            }
        }

        /// <summary>
        /// The mirror button. It alone has a squircle badge and an IsEnabled binding, which
        /// OnSharingStatusChanged drives through the Screen option.
        /// </summary>
        ImageButton MirrorScreenButton2
        {
            get
            {
                if (_mirrorScreenButton2 == null)
                {
                    // The first Screen option that implements IScreenViewModel, or null.
                    var screenViewModel = Vm.ShareOptions
                        .Where(s => s.ShareableType == ShareActionType.Screen).FirstOrDefault() as IScreenViewModel;
                    // Subscribed only when a Screen option exists.
                    if (screenViewModel != null)
                        screenViewModel.SharingStatusChanged += OnSharingStatusChanged;

                    // The square badge is wider (85 against the default 44 on large tiers) to fit
                    // the "ACTIVE" text that OnSharingStatusChanged puts in it.
                    _mirrorScreenButton2 = GetStandardShareButton(screenViewModel, ViewExtensions.ResolveSize(85.0, 85, 60, 60), BadgeShape.Squircle, true);
                    // A named font size resolved by Xamarin.Forms for a Label, with the size name
                    // chosen from four candidates.
                    _mirrorScreenButton2.BadgeFontSize = Device.GetNamedSize(ViewExtensions.ResolveSize<NamedSize>(NamedSize.Medium, NamedSize.Medium, NamedSize.Micro, NamedSize.Micro), typeof(Label));

                    if (screenViewModel != null)
                    {
                        // OnSharingStatusChanged sets IsEnabled to false and BadgeText to "ACTIVE"
                        // on Started. Through these bindings, the mirror button greys out and
                        // shows the badge while sharing.
                        _mirrorScreenButton2.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
                        _mirrorScreenButton2.SetBinding(ImageButton.BadgeTextProperty, "BadgeText");

                        _mirrorScreenButton2.SetBinding(ImageButton.ImageProperty, "RowHeaderIcon");
                        _mirrorScreenButton2.SetBinding(ImageButton.TextProperty, "Title");
                    }
                    // The handler is attached even with no Screen option. OnShareScreenClick then
                    // finds a null BindingContext, clears IsBusy and returns.
                    _mirrorScreenButton2.Clicked += OnShareScreenClick;
                }
                
                return _mirrorScreenButton2;
            }
        }

        /// <summary>
        /// The image/video button. It binds badge, icon and title, but not IsEnabled, so it stays
        /// tappable whatever the option's IsEnabled holds.
        /// </summary>
        ImageButton ShareImageButton2
        {
            get
            {
                if (_shareImageButton2 == null)
                {
                    // The first LocalFile option that implements IFilesViewModel, or null.
                    var filesVM = Vm.ShareOptions.Where(s => s.ShareableType == ShareActionType.LocalFile).FirstOrDefault() as IFilesViewModel;

                    // Uses the shared circular badge width, unlike the mirror button's wider
                    // badge.
                    _shareImageButton2 = GetStandardShareButton(filesVM, defaultBadgeSize, BadgeShape.Circle, true);

                    if (filesVM != null)
                    {
                        _shareImageButton2.SetBinding(ImageButton.BadgeTextProperty, "BadgeText");

                        _shareImageButton2.SetBinding(ImageButton.ImageProperty, "RowHeaderIcon");
                        _shareImageButton2.SetBinding(ImageButton.TextProperty, "Title");
                    }
                    // The handler reads the BindingContext again, so with no LocalFile option a
                    // tap only clears IsBusy.
                    _shareImageButton2.Clicked += OnShareImageOrVideoClick;
                }

                return _shareImageButton2;
            }
        }

        /// <summary>
        /// The camera button. It is bound like the image button, with no IsEnabled binding.
        /// </summary>
        ImageButton ShareCameraButton2
        {
            get
            {
                if (_shareCameraButton2 == null)
                {
                    // The first Camera option that implements ICameraViewModel, or null.
                    var cameraVM = Vm.ShareOptions.Where(s => s.ShareableType == ShareActionType.Camera).FirstOrDefault() as ICameraViewModel;
                    _shareCameraButton2 = GetStandardShareButton(cameraVM, defaultBadgeSize, BadgeShape.Circle, true);

                    if (cameraVM != null)
                    {
                        _shareCameraButton2.SetBinding(ImageButton.BadgeTextProperty, "BadgeText");

                        _shareCameraButton2.SetBinding(ImageButton.ImageProperty, "RowHeaderIcon");
                        _shareCameraButton2.SetBinding(ImageButton.TextProperty, "Title");
                    }
                    // OnShareCameraClick gets the camera view model back from the button's
                    // BindingContext.
                    _shareCameraButton2.Clicked += OnShareCameraClick;
                }

                return _shareCameraButton2;
            }
        }

        /// <summary>
        /// A full-width button that runs the stop option's StopCommand through a binding, with no
        /// Clicked handler.
        /// </summary>
        ImageButton StopPresentingButton2
        {
            get
            {
                if (_stopPresentingButton2 == null)
                {
                    // The first StopPresenting option that implements IStopPresenting, or null.
                    var spvm = Vm.ShareOptions.Where(s => s.ShareableType == ShareActionType.StopPresenting).FirstOrDefault() as IStopPresenting;

                    // Starts disabled. With no stop option, no binding is set, so the button stays
                    // disabled.
                    _stopPresentingButton2 = new ImageButton
                    {
                        BindingContext = spvm,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = ViewExtensions.ResolveSize<double>(65, 65, 38, 38),
                        ImagePosition = ImageButton.ButtonContentStackLayout.ImagePosition.Left,
                        FontAttributes = FontAttributes.Bold,
                        BackgroundGradient = GetBackground(),
                        LineBreakMode = LineBreakMode.NoWrap,
                        TextColor = Color.White,
                        BorderWidth = 2,
                        BorderColor = Color.FromHex("#0058B8"),
                        CornerRadius = 6,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
						IsEnabled = false,
                    };

                    if (spvm != null)
                    {
                        // The path goes through the stop option's Parent, so the button is enabled
                        // only while that parent reports IsSharing. Until the binding resolves, it
                        // starts disabled.
                        _stopPresentingButton2.SetBinding(ImageButton.IsEnabledProperty, "Parent.IsSharing");

                        // A tap runs StopCommand. Xamarin.Forms buttons also follow the command's
                        // CanExecute for their enabled state.
                        _stopPresentingButton2.SetBinding(ImageButton.CommandProperty, "StopCommand");
                        _stopPresentingButton2.SetBinding(ImageButton.TextProperty, "Title");
                    }
                }
                // Cached, so the stack layout in MainContents wraps this same instance.
                return _stopPresentingButton2;
            }
        }

        /// <summary>
        /// The website button. It gets a badge setup from GetStandardShareButton, but no BadgeText
        /// binding, so its badge text is never set here.
        /// </summary>
        ImageButton ShareWebsiteButton2
        {
            get
            {
                if (_shareWebsiteButton2 == null)
                {
                    // The first Website option that implements IWebsiteViewModel, or null.
                    var websiteViewModel = Vm.ShareOptions
                        .Where(s => s.ShareableType == ShareActionType.Website).FirstOrDefault() as IWebsiteViewModel;
                    _shareWebsiteButton2 = GetStandardShareButton(websiteViewModel, defaultBadgeSize, BadgeShape.Circle, true);

                    if (websiteViewModel != null)
                    {
                        _shareWebsiteButton2.SetBinding(ImageButton.ImageProperty, "RowHeaderIcon");
                        _shareWebsiteButton2.SetBinding(ImageButton.TextProperty, "Title");
                    }
                    // OnShareWebsiteClick opens a browser page only on iOS. On other platforms the
                    // tap only checks CanShareStream.
                    _shareWebsiteButton2.Clicked += OnShareWebsiteClick;
                }

                return _shareWebsiteButton2;
            }
        }

        /// <summary>
        /// The ON button. Its command comes from HdmiOnCommand, and its background follows
        /// IsHdmiOnActive.
        /// </summary>
        ImageButton HdmiOnButton2
        {
            get
            {
                if (_hdmiOnButton2 == null)
                {
                    // This local shadows the hdmiVm field, so the HdmiVM cache is not set here.
                    var hdmiVm = Vm.ShareOptions.Where(s => s.ShareableType == ShareActionType.HdmiWindow).FirstOrDefault() as IHdmiViewModel;

                    // Unlike the OFF button, no background colour is set at first. Only
                    // IsHdmiOnActive changes give it one.
                    _hdmiOnButton2 = new ImageButton
                    {
                        BindingContext = hdmiVm,
                        TextColor = Color.White,
                        ImagePosition = ImageButton.ButtonContentStackLayout.ImagePosition.Left,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Text = "ON",
                        BorderColor = Color.White,
                        BorderWidth = 2,
                        CornerRadius = 2,
                        IsActive = true,
                    };

                    if (hdmiVm != null)
                    {
                        // Tapping ON runs HdmiOnCommand on the HDMI view model.
                        _hdmiOnButton2.SetBinding(ImageButton.CommandProperty, "HdmiOnCommand");
                    }

                    if (hdmiVm != null)
                    (hdmiVm as ViewModelBase).PropertyChanged += (s, e) =>
                    {
                        // The sender is cast again, so the handler reads the current flag from the
                        // object that raised the event.
                        var hdmi = s as IHdmiViewModel;
                        if (hdmi == null)
                            return;

                        // Reacts only to IsHdmiOnActive. For example, a change to true highlights
                        // ON and clears OFF, and a change to false does the reverse.
                        if (e.PropertyName == "IsHdmiOnActive")
                        {
                            if (hdmi.IsHdmiOnActive)
                            {
                                // PropertyChanged may be raised off the UI thread, so the
                                // background change is marshalled to the main thread.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The colours are ARGB hex. The active button gets a partly
                                    // opaque light fill, and the inactive one gets alpha 00, so it
                                    // is transparent.
                                    _hdmiOnButton2.BackgroundColor = Color.FromHex("#4DF2F7FC");
                                    // Alpha 00 in this ARGB value makes the OFF background fully
                                    // transparent while ON is active.
                                    _hdmiOffButton2.BackgroundColor = Color.FromHex("#00003166");
                                });
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The reverse of the true case: ON is cleared and OFF
                                    // highlighted.
                                    _hdmiOnButton2.BackgroundColor = Color.FromHex("#00003166");
                                    _hdmiOffButton2.BackgroundColor = Color.FromHex("#4DF2F7FC");
                                });
                            }
                        }
                    };
                }
                
                return _hdmiOnButton2;
            }
        }

        /// <summary>
        /// The OFF button. It starts with the highlight background, so OFF looks selected until an
        /// IsHdmiOnActive or IsHdmiOffActive change says otherwise.
        /// </summary>
        ImageButton HdmiOffButton2
        {
            get
            {
                if (_hdmiOffButton2 == null)
                {
                    // Again a local that shadows the hdmiVm field.
                    var hdmiVm = Vm.ShareOptions.Where(s => s.ShareableType == ShareActionType.HdmiWindow).FirstOrDefault() as IHdmiViewModel;

                    // No BindingContext is set, so the command binding resolves against the
                    // context inherited from HdmiButtonsLayout, the same HDMI option.
                    _hdmiOffButton2 = new ImageButton
                    {
                        TextColor = Color.White,
                        ImagePosition = ImageButton.ButtonContentStackLayout.ImagePosition.Left,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Text = "OFF",
                        BorderColor = Color.White,
                        BorderWidth = 2,
                        CornerRadius = 2,
                        BackgroundColor = Color.FromHex("#4DF2F7FC"),
                    };

                    if (hdmiVm != null)
                    {
                        // Tapping OFF runs HdmiOffCommand.
                        _hdmiOffButton2.SetBinding(ImageButton.CommandProperty, "HdmiOffCommand");
                    }

                    if (hdmiVm != null)
                    (hdmiVm as ViewModelBase).PropertyChanged += (s, e) =>
                    {
                        var hdmi = s as IHdmiViewModel;
                        if (hdmi == null)
                            return;

                        // Reacts only to IsHdmiOffActive and recolours only this button, while the
                        // ON handler recolours both. Both handlers can run for one state change,
                        // each on its own property.
                        if (e.PropertyName == "IsHdmiOffActive")
                        {
                            if (hdmi.IsHdmiOffActive)
                            {
                                // Queued on the main thread for the same reason as in the ON
                                // button handler.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    _hdmiOffButton2.BackgroundColor = Color.FromHex("#4DF2F7FC");
                                });
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    _hdmiOffButton2.BackgroundColor = Color.FromHex("#00003166");
                                });
                            }
                        }
                    };
                }

                return _hdmiOffButton2;
            }
        }

        /// <summary>
        /// The FULLSCREEN button spans both button columns on row 1. Its command, active state and
        /// enabled state all come from bindings.
        /// </summary>
        ImageButton HdmiFullscreenButton2
        {
            get
            {
                // Created once. Its bindings stay tied to whatever context the parent grid
                // provides.
                if (_hdmiFullscreenButton2 == null)
                {
                    // IsEnabled starts false and stays so until the IsHdmiFullscreenEnabled
                    // binding resolves.
                    _hdmiFullscreenButton2 = new ImageButton
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Text = "FULLSCREEN",
                        BackgroundColor = Color.FromHex("#00003166"),
                        ImagePosition = ImageButton.ButtonContentStackLayout.ImagePosition.Left,
                        FontAttributes = FontAttributes.Bold,
                        LineBreakMode = LineBreakMode.NoWrap,
                        TextColor = Color.White,
                        BorderColor = Color.White,
                        BorderWidth = 2,
                        CornerRadius = 2,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        IsEnabled = false,
                    };

                    // There is no BindingContext set here, so these bindings resolve against the
                    // context inherited from HdmiButtonsLayout, which is the HDMI view model.
                    _hdmiFullscreenButton2.SetBinding(ImageButton.CommandProperty, "HdmiFullscreenCommand");
                    // IsActive follows IsHdmiFullscreenActive. The ON button instead sets IsActive
                    // to a fixed true.
                    _hdmiFullscreenButton2.SetBinding(ImageButton.IsActiveProperty, "IsHdmiFullscreenActive");
                    // With no HDMI option, the inherited context is null, so the button stays
                    // disabled.
                    _hdmiFullscreenButton2.SetBinding(VisualElement.IsEnabledProperty, "IsHdmiFullscreenEnabled");
                }

                return _hdmiFullscreenButton2;
            }
        }

        /// <summary>
        /// Builds the large gradient share button used by the four share tiles. badgeWidth sets the
        /// badge width, shape picks its outline, and useBadge sets WillUseBadge. For example, the
        /// image button passes defaultBadgeSize, Circle and true. It is static and internal, so
        /// other views can build matching tiles.
        /// </summary>
        internal static ImageButton GetStandardShareButton(IShareableViewModel binding, double badgeWidth, BadgeShape shape = BadgeShape.Circle, bool useBadge = false)
        {
            // The BindingContext is the given option, which may be null when no matching share
            // option exists. Callers set their bindings only when it is not null.
            var button = new ImageButton
            {
                BindingContext = binding,
                WidthRequest = ViewExtensions.ResolveSize<double>(250, 250, 170, 170),
                HeightRequest = ViewExtensions.ResolveSize<double>(225, 225, 150, 150),
                BadgeShape = shape,
                FontAttributes = FontAttributes.Bold,
                BackgroundGradient = GetBackground(),
                ImagePosition = ImageButton.ButtonContentStackLayout.ImagePosition.Top,
                ImageSpacing = ViewExtensions.ResolveSize<double>(4.5, 4.5, 0.5, 0.5),
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                BadgeBackgroundColor = SharelinkApp.GetColor("BadgeBackgroundColor"),
                BadgeWidthRequest = badgeWidth,
                ImageHeightRequest = ViewExtensions.ResolveSize<double>(82, 82, 52, 52),
                ImageWidthRequest = ViewExtensions.ResolveSize<double>(82, 82, 52, 52),
                BorderWidth = 2,
                BorderColor = SharelinkApp.GetColor("ButtonBorder"),
                CornerRadius = 6,
                WillUseBadge = useBadge,
            };

            // BadgeLocationX/Y are used as fractions of the button. Circular badges go at the top
            // right corner (0.97 or 1 across); square badges go slightly further in (0.97 or
            // 0.98).
            if (shape == BadgeShape.Circle)
            {
                // All four candidates are 0, so circular badges sit at the top edge on every size
                // tier.
                button.BadgeLocationY = ViewExtensions.ResolveSize<double>(0, 0, 0, 0);
                button.BadgeLocationX = ViewExtensions.ResolveSize<double>(0.97, 0.97, 1, 1);
            }
            else
            {
                button.BadgeLocationY = 0;
                // Square badges use 0.98 rather than 1 on the smaller tiers, so the wider badge is
                // pulled slightly inward.
                button.BadgeLocationX = ViewExtensions.ResolveSize<double>(0.97, 0.97, 0.98, 0.98);
            }

            // Returned without any Clicked handler. Each caller attaches its own.
            return button;
        }

        /// <summary>
        /// Starts screen mirroring. It blocks a second tap while busy, exits if the Screen option
        /// is missing, already sharing or cannot share a stream, and then acts according to the
        /// platform. IsBusy is cleared on every path that returns normally.
        /// </summary>
        protected async override void OnShareScreenClick(object sender, EventArgs e)
        {
            // IsBusy is the re-entry guard for the share buttons. Every early return below must
            // clear it, or every button stays blocked.
            if (Vm.IsBusy)
                return;

            Vm.IsBusy = true;
            var button = (sender as ImageButton);
            var screenViewModel = (button.BindingContext as IScreenViewModel);
            // An option that is already sharing makes a tap do nothing, which matches its disabled
            // state while the ACTIVE badge shows.
            if (screenViewModel == null || screenViewModel.IsSharing)
            {
                Vm.IsBusy = false;
                return;
            }

            // CanShareStream decides whether a stream may start now. When it returns false, the
            // tap ends without a message from this handler.
            if (!await screenViewModel.CanShareStream())
            {
                Vm.IsBusy = false;
                return;
            }

            // On iOS the app cannot start mirroring itself, so it only tells the user to use
            // Control Center. Only Android starts the stream directly.
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
            {
                MessagingUtils.SendAlert(
                        "Mirror Screen",
                        "Launch the Control Center to share your screen with an iOS device. From Control Center, tap 'Screen Mirroring' and select the ShareLink Pro device you would like to share to.");
            }
            else if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android)
            {
                // Start begins the Android stream. Progress is reported back through
                // SharingStatusChanged to OnSharingStatusChanged, which sets and clears IsBusy
                // again while the connection starts.
                await screenViewModel.Start();
            }

            // Reached on iOS, on Android after Start returns, and on any other platform, where
            // neither branch runs.
            Vm.IsBusy = false;
        }

        /// <summary>
        /// Shares an image or video: guard, option and stream checks, then a permission check, then
        /// either a destination page on iOS or a photo pick elsewhere.
        /// </summary>
        protected async override void OnShareImageOrVideoClick(object sender, EventArgs e)
        {
            if (Vm.IsBusy)
                return;
            Vm.IsBusy = true;

            var button = (sender as ImageButton);
            var filesVm = (button.BindingContext as IFilesViewModel);

            // With no LocalFile option the tap ends here, after the busy flag is cleared.
            if (filesVm == null)
            {
                Vm.IsBusy = false;
                return;
            }

            if (!await filesVm.CanShareStream())
            {
                Vm.IsBusy = false;
                return;
            }

            // iOS asks for Photos and other platforms ask for Storage. Any status other than
            // Granted offers to open Settings.
            PermissionStatus status = await CheckPermissions(CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS
                                    ? Permission.Photos : Permission.Storage);

            // Any status other than Granted, such as Denied or Unknown, shows the prompt.
            // DisplayAlert returns true when "Settings" is chosen.
            if (status != PermissionStatus.Granted)
            {
                if (await Application.Current.MainPage.DisplayAlert("'ShareLink Pro' Would Like to Access Your Photos", "We access your photos to let you share photos and video content.", "Settings", "Cancel"))
                    CrossPermissions.Current.OpenAppSettings();
            }
            else if (status == PermissionStatus.Granted)
            {
                // The platform is read again here rather than reused from the permission call,
                // with the same result.
                if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                {
                    // On iOS the user first picks a destination page. Elsewhere a photo is picked
                    // straight away, and a cancelled pick (null) is ignored by ViewAndShareMedia.
                    await Application.Current.MainPage.Navigation.PushAsync(new MediaStorageDestinationChoicePage(Vm.DiscoveredDevice, Vm));
                }
                else
                {
                    // A cancelled pick returns null, which ViewAndShareMedia ignores.
                    var photo = await SharelinkApp.Media.PickPhotoAsync(null, false);
                    await ViewAndShareMedia(filesVm, photo, MediaActionType.ImageSharing);
                }
            }
            

            // Cleared after the pushed page or the shared photo page has been shown, not when the
            // user finishes with it.
            Vm.IsBusy = false;
        }

        /// <summary>
        /// Takes and uploads a photo. After the guard and the option, stream and camera checks, it
        /// builds the list of required permissions, asks for any that are missing through Settings,
        /// or else takes the photo and uploads it behind a progress popup.
        /// </summary>
        protected async override void OnShareCameraClick(object sender, EventArgs e)
        {
            if (Vm.IsBusy)
                return;
            Vm.IsBusy = true;

            var button = (sender as ImageButton);
            var cameraVM = (button.BindingContext as ICameraViewModel);

            if (cameraVM == null)
            {
                Vm.IsBusy = false;
                return;
            }

            if (!await cameraVM.CanShareStream())
            {
                Vm.IsBusy = false;
                return;
            }

            // IsCameraAvailableAsync returning false ends the tap with the busy flag cleared.
            if (!await IsCameraAvailableAsync())
            {
                Vm.IsBusy = false;
                return;
            }

            // Camera and Microphone are always needed. The platform then adds Photos (iOS) or
            // Storage (Android).
            var arNeededPermissions = new List<Permission>
            {
                Permission.Camera,
                Permission.Microphone
            };

            if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                arNeededPermissions.Add(Permission.Photos);
            else if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.Android)
                arNeededPermissions.Add(Permission.Storage);

            // Lists only the permissions still missing. For example, with Camera granted and
            // Microphone and Photos missing on iOS, the Photos and Microphone branch below picks
            // its message.
            var missingPermissions = await GetMissingPermissions(arNeededPermissions.ToArray());

            // An empty result means every listed permission is granted, so the else branch takes
            // the photo.
            if (missingPermissions.Length > 0)
            {
                // The prompt title. The message is first set to the all-three text and then
                // narrowed by the checks below.
                string str = "Permission Request?";
                var strMsg = "To take pictures, please allow ShareLink Pro permission to use Photos, Camera, and Microphone from the Settings menu.";
                // Checked from the most specific combination to the least, so the message names
                // exactly the permissions that are missing. The default text covers any other mix,
                // such as a missing Storage permission alone.
                if (missingPermissions.Contains(Permission.Photos) && missingPermissions.Contains(Permission.Camera) && missingPermissions.Contains(Permission.Microphone))
                {
                    strMsg = "To take pictures, please allow ShareLink Pro permission to use Photos, Camera, and Microphone from the Settings menu.";
                }
                else if (missingPermissions.Contains(Permission.Photos) && missingPermissions.Contains(Permission.Camera))
                {
                    strMsg = "To take pictures, please allow ShareLink Pro permission to use Photos and Camera from the Settings menu.";
                }
                else if (missingPermissions.Contains(Permission.Photos) && missingPermissions.Contains(Permission.Microphone))
                {
                    strMsg = "To take pictures, please allow ShareLink Pro permission to use Photos and Microphone from the Settings menu.";
                }
                else if (missingPermissions.Contains(Permission.Camera) && missingPermissions.Contains(Permission.Microphone))
                {
                    strMsg = "To take pictures, please allow ShareLink Pro permission to use Camera and Microphone from the Settings menu.";
                }
                else if (missingPermissions.Contains(Permission.Photos))
                {
                    strMsg = "To take pictures, please allow ShareLink Pro permission to use Photos from the Settings menu.";
                }
                else if (missingPermissions.Contains(Permission.Camera))
                {
                    strMsg = "To take pictures, please allow ShareLink Pro permission to use Camera from the Settings menu.";
                }
                else if (missingPermissions.Contains(Permission.Microphone))
                {
                    strMsg = "To take pictures, please allow ShareLink Pro permission to use Microphone from the Settings menu.";
                }

                var strOptionSettings = "Settings";
                var strOptionCancel = "Cancel";

                var thisPage = Application.Current.MainPage;

                // DisplayAlert returns true for the "Settings" button, which opens the app's
                // settings. "Cancel" just ends the tap.
                if (await thisPage.DisplayAlert(str, strMsg, strOptionSettings, strOptionCancel))
                {
                    CrossPermissions.Current.OpenAppSettings();
                }
            }
            else
            {
                // Waits for the camera UI. A cancelled capture returns null and skips the upload.
                var photo = await SharelinkApp.Media.TakePhotoAsync();

                // The connection may close while the camera is open. In that case the photo is
                // dropped rather than uploaded.
                if (!Settings.Current.IsConnectedToDevice)
                {
                    Vm.IsBusy = false;
                    return;
                }

                // A null photo falls through to the IsBusy reset at the end, with no popup shown.
                if (photo != null)
                {
                    // The photo is wrapped in a TakePhotoViewModel that holds the camera option
                    // and the captured file for the upload.
                    var photoVm = new TakePhotoViewModel(cameraVM) { LastImageFile = photo };

                    // The busy flag for this upload is cleared by this handler or by
                    // OnConnectionStatus when the progress dialog closes. Vm.IsBusy = false below
                    // also runs once UploadFileAsync returns.
                    photoVm.PropertyChanged += TakePhotoViewModel_PropertyChanged;
                    // Runs when the upload reports completion. That handler removes the popup but
                    // leaves IsBusy alone.
                    photoVm.UploadFileCompleted += OnTakePhotoUploadFileCompleted;
                    // Need to catch a stream being started in the middle of an upload to cancel so we don't
                    // cause weird behaviors.
                    photoVm.StreamChanged += (s, a) =>
                    {
                        (s as ITakePhotoViewModel).Dispose();
                    };

                    // Keys are view model property names bound to the given properties on the
                    // popup's controls.
                    this.BusyProgressBarPage = new PopupBusyProgressBarPage(
                        vm: photoVm,
                        otherBindings: new Dictionary<string, BindableProperty>
                        {
                            {"Progress", ProgressBar.ProgressProperty},
                            {"BytesSent", Label.TextProperty},
                            {"TotalBytesToReceive", Label.TextProperty},
                            {"TotalBytesToSend", Label.TextProperty},
                            {"ChunkSize", Label.TextProperty},
                            {"FileName", Label.TextProperty}
                        }
                    );
                    // The popup is pushed before the upload starts, so its progress bindings are
                    // in place from the first reported chunk.
                    await NavigationService.PushPopupAsync(BusyProgressBarPage);

                    // Awaited, so the closing IsBusy reset runs only after UploadFileAsync
                    // returns, whether or not the popup is already gone.
                    await photoVm.UploadFileAsync();
                }
            }

            // Also reached when permissions were missing or the photo was cancelled.
            Vm.IsBusy = false;
        }

        /// <summary>
        /// Opens the website share. Unlike the other share handlers, it does not read or set
        /// Vm.IsBusy, so repeated taps are not blocked here.
        /// </summary>
        protected async override void OnShareWebsiteClick(object sender, EventArgs e)
        {
            var button = (sender as ImageButton);
            var websiteViewModel = (button.BindingContext as IWebsiteViewModel);

            if (websiteViewModel == null)
                return;

            // A false result ends the tap with no message from this handler.
            if (!await websiteViewModel.CanShareStream())
                return;

            // On other platforms nothing happens after the stream check.
            if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                await Navigation.PushAsync(new InAppBrowserPage(websiteViewModel));
        }

        /// <summary>
        /// Runs once per photo upload. The handler removes itself, then removes the popup, on the
        /// main thread.
        /// </summary>
        void OnTakePhotoUploadFileCompleted(object sender, Lanterex.Platform.Net.IUploadFileCompletedEventArgs<long> e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                (sender as ITakePhotoViewModel).UploadFileCompleted -= OnTakePhotoUploadFileCompleted;

                // The page is read when the queued action runs, not when the upload completes.
                // Another path may already have set it to null.
                await NavigationService.RemovePopupPageAsync(BusyProgressBarPage);
                // Cleared after the removal is awaited. The other removal paths check this field
                // for null before they act.
                BusyProgressBarPage = null;
            });
        }

        /// <summary>
        /// Ignores the dialog type e. Every ShowHdmiDialog event shows the same unsupported-signal
        /// prompt, and only "VIEW FULLSCREEN" (a true result) goes further.
        /// </summary>
        async void HdmiVM_ShowHdmiDialog(object sender, HDMIDialogType e)
        {
            if (await Application.Current.MainPage.DisplayAlert(
                "Unsupported Signal",
                "HDMI Signal cannot be supported in window mode.\r\n\r\nView HDMI content in fullscreen layout?",
                "VIEW FULLSCREEN",
                "CANCEL"))
            {
                // hdmiVm is the cached field, so the command runs only if HdmiVM has already been
                // read, which InitializeView always causes.
                if (hdmiVm != null)
                    hdmiVm.HdmiFullscreenCommand.Execute(null);
            }
        }

        /// <summary>
        /// Updates the share option and the busy popup for each sharing status. A reset is queued
        /// first, and then the case below queues its own main-thread work, so, for example, Started
        /// sets ACTIVE after the reset clears the badge.
        /// </summary>
        protected async override void OnSharingStatusChanged(object sender, SharingStatus e)
        {
            var binding = (sender as IShareableViewModel);
            // Logs the status name at trace level before any UI change is queued.
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Trace, e.ToString());

            Device.BeginInvokeOnMainThread(() =>
            {
                // Every status first resets the badge and re-enables the option. Only Streaming
                // then marks it ACTIVE and disabled.
                binding.BadgeText = string.Empty;
                binding.IsEnabled = true;
            });
            
            switch (e)
            {
                // Shows BusyPage while the stream connects, until Started, Stopping, Failed or
                // Timeout removes it.
                case SharingStatus.Starting:
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Set on the main thread here, but cleared on Streaming, Stopping or
                            // failure. Connecting without one of those leaves the share buttons
                            // blocked.
                            Vm.IsBusy = true;

                            await NavigationService.PushPopupAsync(BusyPage); // shows busy state while connecting
                        });
                    }
                    break;

                // The ACTIVE badge and IsEnabled=false disable the mirror button through its
                // bindings until a later status resets them.
                case SharingStatus.Started:
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            binding.IsEnabled = false;
                            binding.BadgeText = "ACTIVE";

                            await NavigationService.RemovePopupPageAsync(BusyPage); // removes busy state after starting connect
                            Vm.IsBusy = false;
                        });
                    }
                    break;

                // Clears the busy state and removes the popup with no alert.
                case SharingStatus.Stopping:
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Vm.IsBusy = false;

                            await NavigationService.RemovePopupPageAsync(BusyPage);
                        });    
                    }
                    break;

                // Shows the same "Sharing Failed" alert as Timeout, after removing the popup.
                case SharingStatus.Failed:
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Vm.IsBusy = false;

                            await NavigationService.RemovePopupPageAsync(BusyPage);

                            MessagingUtils.SendAlert(
                                "Sharing Failed",
                                "Please try again.");
                        });
                    }
                    break;
                    
                // Treated exactly like Failed.
                case SharingStatus.Timeout:
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Vm.IsBusy = false;

                            await NavigationService.RemovePopupPageAsync(BusyPage);

                            MessagingUtils.SendAlert(
                                "Sharing Failed",
                                "Please try again.");
                        });
                    }
                    break;
                    
                // No UI change on these statuses beyond the reset above.
                case SharingStatus.Stopped:
                case SharingStatus.Cancelled:
                    break;

                default:
                    // A status not listed is only logged and reset. The delay just gives this
                    // async handler an await.
                    await Task.Delay(1);
                    break;
            }
        }

        /// <summary>
        /// Checks and, if needed, requests Storage access. When photo picking is not supported, it
        /// shows an alert and returns Denied without asking. Otherwise it returns the checked
        /// status, or, when that is not Granted, the status from the request. For example, a Denied
        /// check followed by a granted request returns Granted.
        /// </summary>
        internal static async Task<PermissionStatus> CheckPermissions()
        {
            var status = PermissionStatus.Unknown;

            // Photo picking support is tested before any permission is checked.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                MessagingUtils.SendAlert(
                    "Photos Not Supported",
                    ":( Permission not granted to photos.");

                status = PermissionStatus.Denied;
                return status;
            }

            // Always checks Storage, whatever the platform. The alert and Denied result only apply
            // when photo picking is unsupported.
            status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            // The request is made only when the check did not already return Granted.
            if (status   != PermissionStatus.Granted)
            {
                // RequestPermissionsAsync returns a map, and the result for Storage is read from
                // it.
                status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage))[Permission.Storage];
            }

            // Returns Denied, the checked status or the requested status, whichever path was
            // taken.
            return status;
        }

        /// <summary>
        /// Shows the chosen media on a new page. It returns at once for a null file, as after a
        /// cancelled pick. Otherwise BusyPage covers the push of the page for the chosen action.
        /// </summary>
        async Task ViewAndShareMedia(IFilesViewModel files, MediaFile file, MediaActionType mediaAction)
        {
            if (file == null)
                return;

            // The busy popup stays up only until the photo page has been pushed, not while it is
            // in use.
            await NavigationService.PushPopupAsync(BusyPage);

            // PushAsync completes once the page is on the stack, so the popup is removed before
            // the user acts on it.
            await Application.Current.MainPage.Navigation.PushAsync(new ViewAndSharePhotoPage(mediaAction, file, files));

            await NavigationService.RemovePopupPageAsync(BusyPage);
        }

        /// <summary>
        /// Handles a closed connection. The status argument is not read. It marks the app
        /// disconnected, which OnShareCameraClick checks after taking a photo, and removes any
        /// upload popup.
        /// </summary>
        void OnConnectionStatus(ConnectionClosedIdentity status)
        {
            // Unregisters first, so repeated close messages do nothing until InitializeView
            // registers again.
            CrossMessaging.Current.Unregister(this);
            // Set before the popup work is queued, so a camera handler that resumes later sees the
            // device as disconnected.
            Settings.Current.IsConnectedToDevice = false;

            // The try only covers queuing the action. Exceptions inside the async lambda are not
            // caught here.
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Only an active upload popup is removed. Vm.IsBusy is cleared only in that
                    // case, not after every closed connection.
                    if (this.BusyProgressBarPage != null)
                    {
                        await NavigationService.RemovePopupPageAsync(this.BusyProgressBarPage);
                        this.BusyProgressBarPage = null;
                        Vm.IsBusy = false;
                    }
                });
            }
            catch (Exception e)
            {
                CrossUtility.Current.DebugLogger.Error(e);
            }
        }

        /// <summary>
        /// Removes the upload popup when IsUploadProgressDialogVisible becomes false. It casts the
        /// sender to the concrete TakePhotoViewModel, which OnShareCameraClick subscribes here.
        /// </summary>
        async void TakePhotoViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var vm = sender as TakePhotoViewModel;
            // Reacts only when the progress dialog is hidden. The null check makes this and the
            // other removal paths safe to run in any order.
            if (string.Compare(e.PropertyName, "IsUploadProgressDialogVisible") == 0 && !vm.IsUploadProgressDialogVisible)
            {
                if (this.BusyProgressBarPage != null)
                {
                    // This overload is given the main page's Navigation, unlike the other removal
                    // calls, which pass only the page.
                    await NavigationService.RemovePopupPageAsync(Application.Current.MainPage.Navigation, this.BusyProgressBarPage);
                    this.BusyProgressBarPage = null;
                    // Clears the busy flag for the upload here as well as at the end of
                    // OnShareCameraClick. A second clear has no further effect.
                    Vm.IsBusy = false;
                }
            }
        }
    }
}
