/*
 * Builds the onboarding carousel's page templates, one for each page index from 1 to count, and
 * picks one by the index carried by each item's view model. The constructor fills a dictionary
 * once. On a first run the last index gets the profile-editing view instead of the standard
 * layout. Each standard template is a factory lambda that builds a new grid every time a page is
 * shown. The grid lays out an image and a subtitle, plus a title for index 1 or a button for index
 * 6, and binds them to the item's view model.
 */
using System;
using System.Collections.Generic;
using Lanterex.Forms.Controls;
using Sharelink.Data.Abstractions;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Converters;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Onboarding
{
    class BoardDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Keyed by 1-based page index. It is filled once in the constructor and only read
        /// afterwards, so all items with the same index share one template.
        /// </summary>
        Dictionary<int, DataTemplate> Templates;
        /// <summary>
        /// Font sizes for the title and subtitle labels. They are fetched in the constructor before
        /// any template runs, because the template lambdas read them each time a page is built.
        /// </summary>
        private OnboardingUiParams _uiParams;

        /// <summary>
        /// count sets how many indexes, 1 through count, get a template. With count 0 or less the
        /// dictionary stays empty and every lookup in OnSelectTemplate throws. skipCmd and backCmd
        /// are passed only to the profile-editing view.
        /// </summary>
        public BoardDataTemplateSelector(int count, System.Windows.Input.ICommand skipCmd, System.Windows.Input.ICommand backCmd)
        {
            _uiParams = OnboardingUtility.GetOnboardingUiParams();

            Templates = new Dictionary<int, DataTemplate>();

            for (int i = 1; i <= count; i++)
            {
                // FirstRun is read here only once, so changing it after construction does not swap
                // templates. Example: count 4 on a first run gives indexes 1 to 3 the standard
                // layout and index 4 the profile view; on later runs all four pages are standard.
                if (Settings.Current.FirstRun && i == count)
                {
                    Templates.Add(i, GetEditProfileTemplate(skipCmd, backCmd));
                }
                else
                {
                    Templates.Add(i, GetDefaultOnboardingViewTemplate(i));
                }
            }
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws InvalidCastException for any item that is not a
            // CarouselPageItemViewModel. The lookup throws KeyNotFoundException when Index is
            // outside 1..count, so item indexes must be 1-based and must match the count given to
            // the constructor.
            return Templates[((CarouselPageItemViewModel)item).Index];
        }

        /// <summary>
        /// A white line one unit high, pinned to the bottom of its cell and stretched to the full
        /// width.
        /// </summary>
        private BoxView GetGridLineH()
        {
            return new BoxView
            {
                BackgroundColor = Color.White,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        private DataTemplate GetEditProfileTemplate(System.Windows.Input.ICommand skipCmd, System.Windows.Input.ICommand backCmd)
        {
            // The factory creates a new TempProfileContentView each time the template is used, and
            // each one receives the same two commands.
            return new DataTemplate(() => new TempProfileContentView(skipCmd, backCmd));
        }

        private DataTemplate GetDefaultOnboardingViewTemplate(int index)
        {
            // The lambda captures index and runs whenever the carousel needs a view for that page.
            // Because of that, Settings.Current.FirstRun below is read when the view is created,
            // not at construction. The carousel item becomes the grid's binding context, and every
            // binding path here resolves against it.
            return new DataTemplate(() =>
            {
                Label titleLabel = null;
                ExtendedButton button = null;

                #region Get started button
                // Only index 6 gets a button. For every other index it stays null and is never
                // added to a grid.
                if (index == 6)
                {
                    button = new ExtendedButton
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent,
                        BorderColor = Color.Transparent,
                        CornerRadius = 0,
                        BorderWidth = 2,
                        TextColor = Color.White,
                        WidthRequest = Lanterex.Forms.ViewExtensions.ResolveSize<double>(ios: 240, ipad: 240, droidPhone: 175, droidTablet: 175),
                        BackgroundGradient = SharelinkApp.GetBackground(),
                        Image = null
                    };

                    // The command and caption come from the page's view model through bindings, so
                    // the button shows no text until a binding context is set.
                    button.SetBinding(Button.CommandProperty, nameof(CarouselPageItemViewModel.GetStartedCommand));
                    button.SetBinding(Button.TextProperty, nameof(CarouselPageItemViewModel.GetStartedButtonText));
                    // The font size depends on the device class: Small on iPad and tablets, Micro
                    // on phones.
                    Lanterex.Forms.ViewExtensions.SetValue(button, Button.FontSizeProperty, new PlatformSizeFactor<NamedSize>
                    {
                        iPad = NamedSize.Small,
                        Tablet = NamedSize.Small,
                        iPhoneOrPod = NamedSize.Micro,
                        DroidPhone = NamedSize.Micro
                    });
                } 
                #endregion

                #region Title label
                // Only the first page has a title. For other indexes titleLabel stays null, and
                // only the index-1 layout uses it.
                if (index == 1)
                {
                    titleLabel = new Label
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontAttributes = FontAttributes.None,
                        FontSize = _uiParams.TitleFontSize,
                        Opacity = 0.65
                    };
                    titleLabel.SetBinding(Label.TextProperty, nameof(CarouselPageItemViewModel.Title));
                    titleLabel.SetBinding(Label.TextColorProperty, nameof(CarouselPageItemViewModel.TitleTextColor));
                }
                #endregion 

                #region Subtitle label
                Label subtitleLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.None,
                    FontSize = _uiParams.SubtitleFontSize,
                    Opacity = 0.65
                };
                subtitleLabel.SetBinding(Label.TextProperty, nameof(CarouselPageItemViewModel.SubTitle));
                subtitleLabel.SetBinding(Label.TextColorProperty, nameof(CarouselPageItemViewModel.SubtitleTextColor));
                #endregion

                #region Image
                // AspectFit keeps the whole image visible inside its row, and the image source is
                // bound to the view model's file name property.
                var image = new NoFlickerImageView { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                image.SetBinding(Image.SourceProperty, nameof(CarouselPageItemViewModel.ImageSourceFileName));
                #endregion

                Grid grid = null;
                if (index == 1)
                {
                    // Star row heights total 100 parts: 10, 16, 47, 20 and 7.
                    grid = new Grid
                    {
                        RowDefinitions = {
                                    new RowDefinition { Height = new GridLength(10, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(16, GridUnitType.Star) },  
                                    new RowDefinition { Height = new GridLength(47, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(20, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(7, GridUnitType.Star) },
                                }
                    };
                    ShowGridRowBorder(grid, 0);
                    // Children.Add(view, left, top) places each view in column 0 at the given row.
                    // Row 0 and the last row stay empty and act as top and bottom spacing.
                    grid.Children.Add(titleLabel, 0, 1);

                    ShowGridRowBorder(grid, 1);
                    grid.Children.Add(image, 0, 2);

                    ShowGridRowBorder(grid, 2);
                    grid.Children.Add(subtitleLabel, 0, 3);
                    ShowGridRowBorder(grid, 3);
                }
                else if (index == 6)
                {
                    // Star row heights total 100 parts: 6, 60, 15, 12 and 7; the button sits
                    // in the 12-part row.
                    grid = new Grid
                    {
                        RowDefinitions = {
                                    new RowDefinition { Height = new GridLength(6, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(60, GridUnitType.Star) },  
                                    new RowDefinition { Height = new GridLength(15, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(12, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(7, GridUnitType.Star) },
                                }
                    };
                    ShowGridRowBorder(grid, 0);
                    grid.Children.Add(image, 0, 1);

                    ShowGridRowBorder(grid, 1);
                    grid.Children.Add(subtitleLabel, 0, 2);

                    ShowGridRowBorder(grid, 2);
                    // This is read when the view is built. The button fills row 3 only on a first
                    // run; otherwise the 12-part row stays empty but still takes its share of the
                    // height.
                    if (Settings.Current.FirstRun)
                    {
                        grid.Children.Add(button, 0, 3);
                    }

                    ShowGridRowBorder(grid, 3);
                }
                else
                {
                    // Star row heights total 100 parts: 10, 63, 20 and 7.
                    grid = new Grid
                    {
                        RowDefinitions = {
                                    new RowDefinition { Height = new GridLength(10, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(63, GridUnitType.Star) },  
                                    new RowDefinition { Height = new GridLength(20, GridUnitType.Star) },
                                    new RowDefinition { Height = new GridLength(7, GridUnitType.Star) },
                                }
                    };
                    // Example: on a page 600 units tall, the 63-part image row gets 378 units and
                    // the 20-part subtitle row gets 120.
                    ShowGridRowBorder(grid, 0);
                    grid.Children.Add(image, 0, 1);

                    ShowGridRowBorder(grid, 1);
                    grid.Children.Add(subtitleLabel, 0, 2);
                    ShowGridRowBorder(grid, 2);
                }
                // StringToColorValueConverter turns the view model's BackgroundColor into a Color.
                // This path is written as a plain string, unlike the nameof paths above.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", converter: new StringToColorValueConverter()));
                return grid;
            });
        }

        private void ShowGridRowBorder(Grid grid, int top)
        {
            ShowGridRowBorder(grid, 0, top);
        }

        private void ShowGridRowBorder(Grid grid, int left, int top)
        {
        }
    }
}
