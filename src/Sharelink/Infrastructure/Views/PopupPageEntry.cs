/*
 * Base class for popup pages that show an image, either a text entry or a label, and a submit and
 * a cancel button inside a white frame centered in a scroll view. The constructor records the page
 * type and builds the whole view tree at once through CreateView. The controls in that tree are
 * created lazily, cached, and read the derived page's overrides for the image, the binding path
 * and the button texts. OnAppearing wires the button handlers and hides the buttons, then
 * OnAppearingAnimationEnd fades and scales them in and focuses the entry. OnDisappearing unwires
 * the handlers, and the disappearing animation fades the controls out and shrinks the frame.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Lanterex.Platform;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Sharelink.Infrastructure.Toolkit.Services;
using Lanterex.Platform.Abstractions;
using Lanterex.Forms.Controls;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// T is the type of Vm and R is the payload type passed to OnSubmitted. Derived pages must
    /// supply SubmitButtonText and both handlers, and must override ImageSource and, on entry
    /// pages, EntryTextPropertyBinding.
    /// </summary>
    public abstract class PopupPageEntry<T, R> : PopupPageBase
    {
        private View _entryOrLabel;
        private Button _cancelButton;
        private Frame _frameContainer;
        private Button _submitButton;
        protected abstract string SubmitButtonText
        {
            get;
        }

        protected abstract void OnSubmitted(object sender, R e);
        protected abstract void OnSubmitClicked(object sender, EventArgs e);

        /// <summary>
        /// PageType must be set before CreateView runs, because the entry-or-label choice and the
        /// submit button's starting state read it when they are first built. CreateView is virtual
        /// and runs inside this constructor, so the overrides it reaches run before the derived
        /// constructor body and must not depend on fields that body sets.
        /// </summary>
        protected PopupPageEntry(PopupPageType t = PopupPageType.EntryWithImage)
        {
            PageType = t;
            this.Content = CreateView();
        }

        protected virtual View CreateView()
        {
            var s = new ScrollView { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            // The absolute layout holds only the frame. The scroll view around it lets the frame
            // scroll when it is taller than the space available.
            var absLayout = new AbsoluteLayout
            {
                Children = {
                    this.FrameContainer
                }
            };
            s.Content = absLayout;
            return s;
        }

        protected virtual View EntryOrLable
        {
            get
            {
                // Built once and then cached. The page type picks an editable entry or a read-only
                // label, and later changes to PageType do not rebuild it.
                if (_entryOrLabel == null)
                {
                    if (PageType == PopupPageType.EntryWithImage)
                    {
                        var entry = new BorderlessEntry
                        {
                            FontSize = SharelinkApp.Font.GetNamedSize(typeof(Entry), NamedSize.Small, NamedSize.Medium),
                            Keyboard = Keyboard.Text,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            PlaceholderColor = Color.FromHex("#40FFFFFF"),
                            BackgroundColor = Color.Transparent
                        };
                        // The binding path comes from the derived page. The base getter throws
                        // NotImplementedException, so entry pages must override it.
                        entry.SetBinding(Entry.TextProperty, EntryTextPropertyBinding);
                        // Submit stays enabled only while the entry holds text: typing "a" enables
                        // it, and clearing the text disables it again.
                        entry.TextChanged +=
                            (object s, TextChangedEventArgs e) =>
                                SubmitButton.IsEnabled = !string.IsNullOrEmpty(entry.Text);

                        if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                        {
                            entry.HorizontalTextAlignment = TextAlignment.Center;
                        }

                        _entryOrLabel = entry;
                    }
                    else
                    {
                        // No text or binding is set on the label here; derived pages reach it
                        // through EntryOrLable to fill it.
                        var label = new Label
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                            TextColor = Color.Gray
                        };

                        _entryOrLabel = label;
                    }
                }

                return _entryOrLabel;
            }
        }

        protected PopupPageType PageType { get; set; }

        protected virtual Button SubmitButton
        {
            get
            {
                if (_submitButton == null)
                {

                    // Margins of 3 on the facing sides leave a 6-unit gap between the two buttons,
                    // each 105 wide. StartAndExpand and EndAndExpand push submit to the left and
                    // cancel to the right.
                    _submitButton = new Button
                    {
                        WidthRequest = 105,
                        Margin = new Thickness(0, 16, 3, 16),
                        TextColor = Color.White,
                        BackgroundColor = (Color)Application.Current.Resources["Primary"],
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        Text = SubmitButtonText
                    };

                    // Entry pages start with submit disabled until TextChanged sees text. Label
                    // pages have nothing to type, so submit starts enabled.
                    if (PageType == PopupPageType.EntryWithImage)
                    {
                        _submitButton.IsEnabled = false;
                    }
                    else
                    {
                        _submitButton.IsEnabled = true;
                    }

                    // Button height is 40 on iOS and 50 on every other platform.
                    if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                    {
                        _submitButton.HeightRequest = 40;
                    }
                    else
                    {
                        _submitButton.HeightRequest = 50;
                    }
                }

                return _submitButton;
            }
        }

        protected virtual Button CancelButton
        {
            get
            {
                if (_cancelButton == null)
                {
                    _cancelButton = new Button
                    {
                        WidthRequest = 105,
                        IsEnabled = true,
                        Margin = new Thickness(3, 16, 0, 16),
                        TextColor = Color.White,
                        BackgroundColor = (Color)Application.Current.Resources["Primary"],
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Text = this.CancelButtonText
                    };
                    if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                    {
                        _cancelButton.HeightRequest = 40;
                    }
                    else
                    {
                        _cancelButton.HeightRequest = 50;
                    }
                }

                return _cancelButton;
            }
        }

        protected virtual Frame FrameContainer
        {
            get
            {
                if (_frameContainer == null)
                {
                    // The first access builds the frame with all its children, which also creates
                    // the entry or label and both buttons. Reading ImageSource here throws unless
                    // the derived page overrides it.
                    _frameContainer = new Frame
                    {
                        WidthRequest = 250,
                        Margin = 25,
                        HorizontalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.White,
                        Content = new StackLayout
                        {
                            IsClippedToBounds = true,
                            Padding = new Thickness(10, 5),
                            Spacing = 3,
                            Children ={
                                new Image
                                {
                                    HorizontalOptions = LayoutOptions.Center,
                                    HeightRequest = 150,
                                    WidthRequest = 150,
                                    Source = ImageSource,
                                    Margin = 15
                                },
                                this.EntryOrLable,
                                new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Children =
                                    {
                                        this.SubmitButton,
                                        this.CancelButton
                                    }
                                }
                            }
                        }
                    };
                }

                return _frameContainer;
            }
        }

        protected PopupBusyIndicatorPage BusyPage
        {
            get;
            set;
        }

        protected virtual T Vm
        {
            get;
            set;
        }

        protected virtual string ImageSource
        {
            get
            {
                // This getter runs while the frame is built during construction, so a page without
                // an override fails in its constructor.
                throw new NotImplementedException(OVERRIDE_ERROR);
            }
        } 

        protected virtual string CancelButtonText
        {
            get
            {
                return "Cancel";
            }
        }

        protected virtual string EntryTextPropertyBinding
        {
            get
            {
                throw new NotImplementedException(OVERRIDE_ERROR);
            }
        }

        private const string OVERRIDE_ERROR = "You must override this property in the derived class!";
        
        /// <summary>
        /// Attached to the cancel button in OnAppearing; it closes all open popups through
        /// CloseAllPopup.
        /// </summary>
        protected virtual async void OnCancelClicked(object sender, System.EventArgs e)
        {
            CloseAllPopup();
            await Task.Delay(1);
        }

        protected override async void OnDisappearingAnimationBegin()
        {
            // Completed only from the frame animation's finished callback, so the last await
            // covers the whole hide sequence.
            var taskSource = new TaskCompletionSource<bool>();
            var currentHeight = this.FrameContainer.Height;

            // The entry and both buttons fade out together before the frame starts to shrink.
            await Task.WhenAll(
                this.EntryOrLable.FadeTo(0),
                this.CancelButton.FadeTo(0),
                this.SubmitButton.FadeTo(0)
            );

            // Shrinks HeightRequest from the frame's measured height to 170 over 250 ms, updating
            // every 16 ms, which is about 15 steps. Example: a 420-unit frame loses about 16 units
            // per step.
            this.FrameContainer.Animate(
                name: "HideAnimation",
                callback: d => this.FrameContainer.HeightRequest = d,
                start: currentHeight,
                end: 170,
                rate: 16,
                length: 250,
                finished: async (d, b) =>
                  {
                      // Adds a 300 ms pause after the shrink before the sequence counts as done.
                      // TrySetResult does not throw if the callback runs more than once.
                      await Task.Delay(300);
                      taskSource.TrySetResult(true);
                  });

            await taskSource.Task;
        }

        protected override async void OnAppearingAnimationEnd()
        {
            // Slides the entry or label back to its untranslated position and fades it in, while a
            // parallel task focuses it after 200 ms. Focus is requested only when the view's exact
            // type is BorderlessEntry, so label pages never take focus.
            await Task.WhenAll(
                  this.EntryOrLable.TranslateTo(0, 0, 400, Easing.SpringOut),
                  this.EntryOrLable.FadeTo(1),
                 new Func<Task>(async () =>
                 {
                     if (this.EntryOrLable.GetType() == typeof(BorderlessEntry))
                     {
                         await Task.Delay(200);
                         this.EntryOrLable.Focus();
                     }
                 })());

            // The buttons then grow from scale 0.3 and fade in from opacity 0, the start values
            // set in OnAppearing.
            await Task.WhenAll(
                    this.CancelButton.ScaleTo(1),
                    this.CancelButton.FadeTo(1),

                    this.SubmitButton.ScaleTo(1),
                    this.SubmitButton.FadeTo(1)
                );
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the area outside the frame is tapped, so
            // the cancel button is the way to close it.
            return false;
        }

        /// <summary>
        /// Asks NavigationService to pop all popups, not only this page; animate defaults to true.
        /// </summary>
        protected async Task CloseAllPopup(bool animate = true)
        {
            await NavigationService.PopAllPopupAsync(animate);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Handlers are added here and removed in OnDisappearing. Pairing them this way keeps
            // repeated showings from stacking duplicate handlers.
            this.SubmitButton.Clicked += OnSubmitClicked;
            this.CancelButton.Clicked += OnCancelClicked;

            // These are the start values for the scale and fade-in in OnAppearingAnimationEnd.
            this.CancelButton.Scale = 0.3;
            this.CancelButton.Opacity = 0;
            this.SubmitButton.Scale = 0.3;
            this.SubmitButton.Opacity = 0;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            this.SubmitButton.Clicked -= OnSubmitClicked;
            this.CancelButton.Clicked -= OnCancelClicked;
        }
    }
}
