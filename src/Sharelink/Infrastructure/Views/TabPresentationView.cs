/*
 * Shows the presentation tab's single downloaded image, with a spinner and a message over it until
 * the image arrives, and a button below it to end the presentation. InitializeView must run first:
 * it finds the presentation view model, binds to it, builds the layout, subscribes to the
 * download-completed event and only then starts the download. UpdateView moves each result onto
 * the main thread. A tap on the image asks the view model which shared item lies under the point;
 * a hit draws a lazily created highlight box over it, and tapping that box offers to stop sharing
 * the item. The box is hidden again when the tap misses, when the shared item count changes, or
 * after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lanterex.Forms.Controls;
using Lanterex.Platform;
using Lanterex.Forms;
using Sharelink.Infrastructure.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions;
using Sharelink.Infrastructure.Views.Converters;
using ImageButton = Lanterex.Forms.Controls.ImageButton;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Tab content for the presentation view; nothing is built in the constructor, so every field
    /// stays null until InitializeView and CreateView have run.
    /// </summary>
    internal class TabPresentationView : TabOptionViewBase
    {

        #region Private Members

        /// <summary>
        /// Holds the image grid and, once created, the highlight box; its height also sets the
        /// box's border width.
        /// </summary>
        private AbsoluteLayout                  _absoluteLayoutImageContainer;       
        /// <summary>
        /// Null until the first successful selection; EnsureContentHighlightBoxTemplate creates it
        /// and adds it to the container.
        /// </summary>
        private ContentSelectorView             _highlightBoxTemplate;
        /// <summary>
        /// Set by CreateView; SetImage and UpdateView write its Source, so they rely on CreateView
        /// having run first.
        /// </summary>
        private NoFlickerImageView              noFlickerImage;
        private ImageButton                     _EndPresentationButton;
        private Grid                            noDataGrid;
        /// <summary>
        /// The spinner and the message label sit together in indicatorLayout; UpdateView shows or
        /// hides all of them at once.
        /// </summary>
        private ActivityIndicator               noDataIndicator;
        private SharelinkLabel                  messageLabel;
        private StackLayout                     indicatorLayout;

        #endregion

        #region Public Properties

        /// <summary>
        /// Bound to the view model's TotalSharedMediaItems; every change runs
        /// OnTotalSharedMediaItemsChanged, which hides the highlight box.
        /// </summary>
        public static readonly BindableProperty TotalSharedMediaItemsProperty =
             BindableProperty.Create(
                 nameof(TotalSharedMediaItems),
                 typeof(int),
                 typeof(TabPresentationView),
                 0,
                 defaultBindingMode: BindingMode.Default,
                 propertyChanged: OnTotalSharedMediaItemsChanged);
      
        /// <summary>
        /// Two-way bound to the view model's SelectedMediaItemIdex, so the 0 that HideHighlightBox
        /// writes here can flow back through the binding.
        /// </summary>
        public static readonly BindableProperty SelectedQuadrantIndexProperty =
             BindableProperty.Create(
                 nameof(SelectedQuadrantIndex),
                 typeof(int),
                 typeof(TabPresentationView),
                 0,
                 defaultBindingMode: BindingMode.TwoWay);
        #endregion
        #region ImageViewer Members

        /// <summary>
        /// If no tab implements IPresentationTabViewModel, this returns early: Content stays unset
        /// and no download starts.
        /// </summary>
        public override void InitializeView()
        {            
            BackgroundColor = Color.Transparent;
            
            // Takes the first matching tab; the `as` cast gives null when none matches, which the
            // check below catches.
            Vm = ParentVm.TabCollection.Where(p => p is IPresentationTabViewModel).FirstOrDefault() as IPresentationTabViewModel;
            
            if (Vm == null)
            {
                return;
            }

            // Set before the SetBinding calls so their paths resolve against the view model.
            BindingContext = Vm;
           
            SetBinding(TotalSharedMediaItemsProperty, new Binding(nameof(Vm.TotalSharedMediaItems)));
            SetBinding(SelectedQuadrantIndexProperty, new Binding(nameof(Vm.SelectedMediaItemIdex)));

            Content = CreateView();

            ((PresentationTabViewModel)Vm).DownloadUnifiedThumbnailCompleted += (s, e) => 
            {

                // The event may be raised off the UI thread, so UpdateView queues all control
                // updates through Device.BeginInvokeOnMainThread.
                UpdateView(e.Error, e.Result); 
                
            };

            try
            {
                // Started after the completion handler is attached, so a result that arrives at
                // once is still handled.
                Vm.DownloadDataAsync(Vm.UnifiedUri);

            }

            catch (Exception)
            {


            }


        }

        /// <summary>
        /// Success (e null) shows the data and hides the indicator; failure brings the indicator
        /// back and restores the placeholder. Calling it with no arguments counts as success with
        /// no data, which clears the image.
        /// </summary>
        private void UpdateView(Exception e = null, byte[] data = null)
        {

            if (e == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetImage(data);
                    indicatorLayout.IsVisible = false;
                    noDataIndicator.IsVisible = false;
                    noDataIndicator.IsEnabled = false;
                    noDataIndicator.IsRunning = false;
                });             
            }

            else
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Only an error message containing "(401) Unauthorized" selects the
                    // credential-changed text; any other error shows the waiting text and keeps
                    // the spinner running.
                    if (e.Message != null && e.Message.Contains("(401) Unauthorized"))
                    {
                        messageLabel.Text = "Unable to show presentation view,\r\n" +
                            "The password credential has changed during this session.\r\n" +
                            "Ending session now...";
                    }
                    else
                    {
                        messageLabel.Text = "Please wait while gathering the presentation view...";
                    }

                    noDataIndicator.IsEnabled = true;
                    noDataIndicator.IsRunning = true;
                    noDataIndicator.IsVisible = true;
                    indicatorLayout.IsVisible = true;
                    // Reverts to the same bundled placeholder image that CreateView starts with.
                    noFlickerImage.Source = "video_sm_black.jpg";


                });

            }


        }

        private void SetImage(byte[] data)
        {

            // Null data leaves the image empty rather than showing the placeholder.
            if (data == null)
            {
                noFlickerImage.Source = null;

                return;
            }

            // The factory makes a new MemoryStream over the same array each time it is called, so
            // the source can be read more than once.
            noFlickerImage.Source = ImageSource.FromStream(() => new MemoryStream(data));

        }
        private View CreateView()
        {

            noFlickerImage = new NoFlickerImageView()
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                Source = "video_sm_black.jpg",

            };

            // A tap selects the shared item under it and draws the box over that item; a tap beside
            // every item hides the box.
            noFlickerImage.Tapped += (s, point) =>
            {
                // The view model turns the tap point into a selected index; a value above 0 means
                // an item was hit, 0 or less means none.
                Vm.UpdateSelectedMediaItemIndex(point.X, point.Y);
                if (Vm.SelectedMediaItemIdex > 0)
                {
                    HighlightSelectedContent();
                }
                else
                {
                    HideHighlightBox();
                }
            };

            AbsoluteLayout.SetLayoutFlags(noFlickerImage, AbsoluteLayoutFlags.All);        
            AbsoluteLayout.SetLayoutBounds(noFlickerImage, new Rectangle(0, 0, 1, 1));

            // The label starts with an empty string; its fixed waiting text is set a few lines
            // below.
            messageLabel = SharelinkApp.Labels.GetLabel(string.Empty, Color.LightGray, FontAttributes.None,
                              SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Micro, NamedSize.Medium));
            messageLabel.VerticalOptions = LayoutOptions.Center;
            messageLabel.HorizontalOptions = LayoutOptions.Center;
            messageLabel.HorizontalTextAlignment = TextAlignment.Center;
            messageLabel.VerticalTextAlignment = TextAlignment.Center;
            messageLabel.Text = "Please wait while gathering the presentation view...";

            noDataIndicator = new ActivityIndicator
            {
                IsEnabled = true,
                IsRunning = true,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = Color.White,
                HeightRequest = 70,
                WidthRequest = 70,
            };

            indicatorLayout = new StackLayout
            {

                Padding = 20,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { noDataIndicator, messageLabel }
            };

            // Both children sit in the grid's single default cell, so indicatorLayout is drawn on
            // top of the image.
            noDataGrid = new Grid
            {

                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Children =
                {
                    noFlickerImage,
                    indicatorLayout
                }


            };

            // SharelinkApp.Size picks one of these four paddings for the button area; buttonHeight
            // below is chosen from a matching list of four heights.
            var buttonPadding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness>()
            {

                new Thickness(85, 35, 85, 35),
                new Thickness(75, 25, 75, 25),
                new Thickness(50, 10, 50, 10),
                new Thickness(50, 10, 50, 10)
            });


            var buttonHeight = SharelinkApp.Size.GetSize<double>(new List<double>() { 65, 65, 45, 45 });


            // The highlight box is later added here with proportional bounds, so its coordinates
            // are fractions of this container, not of the whole view.
            _absoluteLayoutImageContainer = new AbsoluteLayout
            {

                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

            };

            // With AbsoluteLayoutFlags.All, bounds (0, 0, 1, 1) make the grid fill the container
            // at any size.
            AbsoluteLayout.SetLayoutBounds(noDataGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(noDataGrid, AbsoluteLayoutFlags.All);


            _absoluteLayoutImageContainer.Children.Add(noDataGrid);



            // Three rows: a fixed 60-unit spacer, then the image row and the button row, which
            // share the remaining height equally as two stars.
            var absoluteLayout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = SharelinkApp.GetColor("PrimaryDark"),
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(60, GridUnitType.Absolute)
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    }
                }
            };


            // Transparent filler that occupies the 60-unit top row.
            var boxView = new BoxView
            {
                BackgroundColor = Color.Transparent
            };


            var endButtonLayout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = buttonPadding,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition()
                    {

                        // Fixes the button row to the chosen height, for example 65 or 45.
                        Height = new GridLength( buttonHeight, GridUnitType.Absolute)

                    },

                },

                Children =
                {
                    EndPresentationButton

                }
            };

            // Column 0 with rows 0, 1 and 2: spacer, image container, end button.
            absoluteLayout.Children.Add(boxView, 0, 0);
            absoluteLayout.Children.Add(_absoluteLayoutImageContainer, 0, 1);
            absoluteLayout.Children.Add(endButtonLayout, 0, 2);

            return absoluteLayout;

        }


        /// <summary>
        /// Method used for drawing the content highlight box of which 
        /// provides a ui representation that the associated media item/URI 
        /// is being shared.
        /// </summary>
        private void HighlightSelectedContent()
        {

            // Creates the box on the first selection; later calls reuse it.
            EnsureContentHighlightBoxTemplate();

            var highlightRect = GetHighlightBoxProportionalGeometry();

            // Recomputed on every selection from the container's current height, so the border
            // follows layout changes made after the box was created.
            _highlightBoxTemplate.BorderWidth = Vm.GetHighlightBoxBorderWidth(this._absoluteLayoutImageContainer.Height);
            // The bounds are proportional because the box was created with the All flag; for
            // example (0, 0, 0.5, 0.5) would cover the top-left quarter.
            AbsoluteLayout.SetLayoutBounds(_highlightBoxTemplate, highlightRect);

            if (_highlightBoxTemplate.IsVisible == false)
            {
                _highlightBoxTemplate.IsVisible = true;
            }

        }


        /// <summary>
        /// Method used to hide the content highlight box.
        /// </summary>
        private void HideHighlightBox()
        {


            // Resets the selection even when no box is showing, so a missed tap still clears the
            // index.
            SelectedQuadrantIndex = 0;

            // Returns when the box has never been created, so the line below never touches a null
            // field.
            if (IsHighlightBoxDisplayed == false)
            {
                return;
            }

            _highlightBoxTemplate.IsVisible = false;

        }


        /// <summary>
        /// Method used for obtaining the highlight box geometry per the selected
        /// media content index (i.e. the current top-left, bottom-left, top-right..)
        /// </summary>
        private Rectangle GetHighlightBoxProportionalGeometry()
        {


            // The view model returns x, y, width and height as proportions, in the order the
            // Rectangle constructor takes them.
            var geometry = Vm.GetHighlightBoxProportionalGeometry();

            return new Rectangle(

                geometry.Item1,
                geometry.Item2,
                geometry.Item3,
                geometry.Item4);
        }



        /// <summary>
        /// Obtains or initializes the content highlight box template.
        /// </summary>
        private void EnsureContentHighlightBoxTemplate()
        {
            // Guard that makes repeated calls create at most one box.
            if (_highlightBoxTemplate != null)
            {
                return;
            }


            _highlightBoxTemplate = new ContentSelectorView
            {

                BorderColor = SharelinkApp.GetColor("HighlightBoxBorder"),
                CornerRadius = 0,
                BorderWidth = Vm.GetHighlightBoxBorderWidth(this._absoluteLayoutImageContainer.Height),
                GradientSteps = new []{ 
                    Color.Transparent,
                    Color.Transparent
                }
            };


            // The async lambda lets the confirmation dialog be awaited without blocking the
            // Clicked event.
            _highlightBoxTemplate.Clicked += async (s, e) => await OnHighlightBoxClicked(s, e);

            AbsoluteLayout.SetLayoutFlags(_highlightBoxTemplate, AbsoluteLayoutFlags.All);

            // Added after noDataGrid, so the box is drawn above the image and the indicator.
            this._absoluteLayoutImageContainer.Children.Add(_highlightBoxTemplate);
        }

        private async Task OnHighlightBoxClicked(object s, EventArgs e)
        {

            // A null or empty URI means nothing is selected now, so the box is just hidden and no
            // dialog opens.
            var mediaStreamURI = Vm.GetSelectedMediaStreamURI();

            if (string.IsNullOrEmpty(mediaStreamURI))
            {

                HideHighlightBox();

                return;
            }
            await ShowDeletionDialog(mediaStreamURI);

        }

        private async Task ShowDeletionDialog(string mediaStreamURI)
        {
            // DisplayAlert returns true for the accept button ("Yes") and false for "No".
            var result = await Application.Current.MainPage.DisplayAlert(
                "Stop Sharing Media Item",
                "Are you sure you want to stop sharing the following media item?\n\n" +
                "\t\tMedia Content (URI: " + mediaStreamURI + ")\n\n",
                "Yes",
                "No"
                );

            // Hide the content highlight box no matter what
            HideHighlightBox();

            if (result == false)
            {
                return;
            }

            // Runs only after the user confirms; the box has already been hidden above.
            await Vm.StopSharingMediaItem(mediaStreamURI);
        }

        #endregion

        #region Bindable Property Change Handlers

        /// <summary>
        /// Static callback from the bindable property; a bindable object of any other type is
        /// ignored by the `as` cast.
        /// </summary>
        public static void OnTotalSharedMediaItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {

            (bindable as TabPresentationView)?.HideHighlightBox();

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Built once, the first time CreateView reads it, and cached after that.
        /// </summary>
        private ImageButton                         EndPresentationButton 
        {
            get
            {

                if (_EndPresentationButton == null)
                {

                    // Null when no share option has the end-presentation type or it does not
                    // implement IEndPresentationButKeepConnectionsAlive; the button then gets no
                    // Title or StopCommand bindings.
                    var command = Vm.ShareOptions
                       .Where(s => s.ShareableType == ShareActionType.EndPresentationButKeepConnectionsAlive)
                       .FirstOrDefault() as IEndPresentationButKeepConnectionsAlive;

                    _EndPresentationButton = new ImageButton
                    {
                        BindingContext = command,
                        TextColor = Color.White,
                        Image = null,
                        BorderWidth = 2,
                        BackgroundGradient = SharelinkApp.GetBackground(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,

                    };

                    if (command != null)
                    {
                        // These paths resolve against the command object, which is the button's
                        // BindingContext.
                        _EndPresentationButton.SetBinding(ImageButton.TextProperty, "Title");
                        _EndPresentationButton.SetBinding(ImageButton.CommandProperty, "StopCommand");
                    }

                    // Visibility follows the parent view model's IsSpecialUiElementsVisible; the
                    // explicit source skips the command BindingContext.
                    _EndPresentationButton.SetBinding(IsVisibleProperty,
                        new Binding(nameof(Vm.Parent.IsSpecialUiElementsVisible), source: Vm.Parent));

                    // Enabled state comes from the parent's GlobalShareCount passed through
                    // ShareCountVisibleConverter.
                    _EndPresentationButton.SetBinding(IsEnabledProperty, new Binding
                    {
                        Source = Vm.Parent,
                        Path = nameof(IMediaOptionPageViewModel.GlobalShareCount),
                        Converter = new ShareCountVisibleConverter()
                    });
                }

                return _EndPresentationButton;
            
            }

        }


        /// <summary>
        /// Assigned only in InitializeView; it stays null if no presentation tab exists.
        /// </summary>
        protected IPresentationTabViewModel           Vm
        {

            get; private set;
        }

        /// <summary>
        /// False until both the container and the box exist; after that it reports the box's
        /// visibility.
        /// </summary>
        private bool                                  IsHighlightBoxDisplayed
        {

            get
            {

                if (_absoluteLayoutImageContainer == null || _highlightBoxTemplate == null)
                {

                    return false;
                }

                return _highlightBoxTemplate.IsVisible;

            }

        }

        public int                                    TotalSharedMediaItems
        {

            get
            {

                return (int)GetValue(TotalSharedMediaItemsProperty);

            }
            set
            {
                SetValue(TotalSharedMediaItemsProperty, value);

            }
        }

        public int                                    SelectedQuadrantIndex
        {

            get
            {

                return (int)GetValue(SelectedQuadrantIndexProperty);

            }
            set
            {
                SetValue(SelectedQuadrantIndexProperty, value);

            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only runs the base constructor; the view's content is built later in InitializeView.
        /// </summary>
        public TabPresentationView() : base()
        {

        }



        #endregion


    }

}
