/*
 * Builds the onboarding slide view: a full-size swipeable carousel, a row of indicator dots over
 * its bottom edge, and either a skip button on a first run or a header with a close button and
 * title on later runs. Each child is built lazily by its property getter and cached in a field,
 * and the constructor reads these properties to add the children in drawing order. The inner
 * carousel's position is bound two-way to this view's SelectedPosition, which also drives the
 * dots, so both a swipe and an outside change reach the indicator. ItemsSource and ItemTemplate
 * are forwarded to the inner carousel, and ItemsSource also goes to the dots.
 */
using System.Collections;
using System.Collections.Generic;
using CarouselView.FormsPlugin.Abstractions;
using Lanterex.Forms;
using Sharelink.Data.Abstractions;
using Sharelink.Infrastructure.Views.Converters;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Onboarding
{
    /// <summary>
    /// Children use AbsoluteLayoutFlags.All, so every rectangle below is given as fractions of this
    /// layout's width and height.
    /// </summary>
    public class Carousel : AbsoluteLayout
    {
        /// <summary>
        /// Backing fields for the lazily built children; each stays null until its getter first
        /// runs and is not replaced afterwards.
        /// </summary>
        private DotLayout dotLayout;
        private CarouselViewControl carousel;

        private Button button;

        private Grid topRowGrid;
        private Button closeButton;
        private SharelinkLabel titleLabel;

        public Carousel()
        {
            // FirstRun is read once here, so the choice between the skip button and the header is
            // fixed for the lifetime of this view.
            var returnBool = Settings.Current.FirstRun;

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            // AbsoluteLayout draws later children on top, so the dots and the skip button or
            // header are added after the carousel to appear above it.
            Children.Add(CarouselView);
            Children.Add(DotLayout);

            if (returnBool)
            {
                Children.Add(Skippy);
            }
            else
            {
                Children.Add(TopRowGrid);
            }
        }

        SharelinkLabel TitleLabel
        {
            get
            {
                if (titleLabel == null)
                {
                    // Only TopRowGrid adds this label to the layout, so it exists only on runs
                    // that are not the first.
                    titleLabel = new SharelinkLabel
                    {
                        TextColor = Color.White,
                        FontAttributes = FontAttributes.None,
                        FontSize = 20,
                        Text = "WALKTHROUGH",
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness>
                        {
                            new Thickness(25,0,25,0),
                            new Thickness(25,0,25,0),
                            new Thickness(25,0,25,0),
                            new Thickness(25,0,25,0)
                        })
                    };
                }
                return titleLabel;
            }
        }

        Grid TopRowGrid
        {
            get
            {
                if (topRowGrid == null)
                {
                    topRowGrid = new Grid()
                    {
                        BackgroundColor = SharelinkApp.GetColor("PrimaryDarkNavigationHeader"),
                        Padding = SharelinkApp.Size.GetSize<Thickness>(new List<Thickness>()
                        {
                            new Thickness(25,0,25,0),
                            new Thickness(25,0,25,0),
                            new Thickness(25,0,25,0),
                            new Thickness(25,0,25,0)
                        }),
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition()
                            {
                                // The Auto column shrinks to the close button and the Star column
                                // gives the remaining width to the title.
                                Width = GridLength.Auto,
                            },
                            new ColumnDefinition()
                            {
                                Width = GridLength.Star,
                            }
                        }
                    };
                    topRowGrid.Children.Add(CloseButton, 0, 0);
                    // The title is placed with left 1 and right 3 in row 0, starting in the Star
                    // column beside the close button.
                    topRowGrid.Children.Add(TitleLabel, 1, 3, 0, 1);

                    // Full width across the top tenth of the height: x 0, y 0, width 1, height
                    // 0.1.
                    AbsoluteLayout.SetLayoutBounds(topRowGrid, new Rectangle(0, 0, 1, 0.1));
                    AbsoluteLayout.SetLayoutFlags(topRowGrid, AbsoluteLayoutFlags.All);
                }
                return topRowGrid;
            }
        }

        protected Button CloseButton
        {
            get
            {
                if (closeButton == null)
                {
                    closeButton = new Button
                    {
                        BackgroundColor = Color.Transparent,
                        BorderColor = Color.Transparent,
                        BorderWidth = 0d,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = SharelinkApp.Size.GetSize<double>(new List<double>()
                        {
                            40, 40, 32, 32,
                        }),
                        HeightRequest = SharelinkApp.Size.GetSize<double>(new List<double>()
                        {
                            40, 40, 32, 32,
                        }),
                        Image = "icn_menu_xCancel_FFFFFF.png",
                        IsVisible = true
                    };
                    // Closing pops the top page from the application main page's navigation stack.
                    closeButton.Clicked += async (s, e) =>
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                    };
                }
                return closeButton;
            }
        }

        protected Button Skippy
        {
            get
            {
                if (button == null)
                {
                    button = new Button
                    {
                        Margin = 0,
                        BackgroundColor = Color.Transparent,
                        BorderColor = Color.Transparent,
                        BorderWidth = 0,
                        Text = "SKIP",
                        TextColor = Color.FromHex("#0062CC"),
                        Opacity = 0.65,
                        FontSize = Lanterex.Forms.ViewExtensions.ResolveSize<double>(18, 18, 12, 12),
                    };
                    // Command and visibility come from the inherited binding context, which is
                    // expected to expose SkipCommand and IsSkipButtonVisible.
                    button.SetBinding(Button.CommandProperty, "SkipCommand");
                    button.SetBinding(VisualElement.IsVisibleProperty, "IsSkipButtonVisible");

                    // Near the top-right corner: x 0.97 and y 0.03 as proportional positions, 17%
                    // of the width and 10% of the height.
                    AbsoluteLayout.SetLayoutBounds(button, new Rectangle(0.97, 0.03, .17, .1));
                    AbsoluteLayout.SetLayoutFlags(button, AbsoluteLayoutFlags.All);
                }

                return button;
            }
        }

        protected DotLayout DotLayout
        {
            get
            {
                if (dotLayout == null)
                {
                    dotLayout = new DotLayout();
                    // Position and colour are read from this Carousel itself (Source = this)
                    // rather than from the binding context, so the dots follow whatever
                    // SelectedPosition and DotColor hold here.
                    dotLayout.SetBinding(DotLayout.SelectedPositionProperty, new Binding()
                    {
                        Path = "SelectedPosition",
                        Mode = BindingMode.OneWay,
                        Source = this
                    });
                    dotLayout.SetBinding(DotLayout.DotColorProperty, new Binding()
                    {
                        Path = "DotColor",
                        Mode = BindingMode.OneWay,
                        Source = this
                    });
                    // Unlike the two bindings above, visibility comes from the inherited binding
                    // context's IsDotLayoutVisible.
                    dotLayout.SetBinding(VisualElement.IsVisibleProperty, "IsDotLayoutVisible");

                    if (Lanterex.Platform.CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS) {
                        var Model = Lanterex.Platform.CrossDevice.Current.Info.Model;
                        // When the reported model equals this string the dots sit higher, at y
                        // 0.96; every other device, iOS or not, uses y 0.99. Both use full width
                        // and 6% of the height.
                        if (Model.Equals("iPhone X/Xs/Xsm/Xr"))
                        {
                            AbsoluteLayout.SetLayoutBounds(dotLayout, new Rectangle(0, .96, 1, .06));
                        }
                        else
                        {
                            AbsoluteLayout.SetLayoutBounds(dotLayout, new Rectangle(0, .99, 1, .06));
                        }
                    }
                    else
                    {
                        AbsoluteLayout.SetLayoutBounds(dotLayout, new Rectangle(0, .99, 1, .06));
                    }
                    AbsoluteLayout.SetLayoutFlags(dotLayout, AbsoluteLayoutFlags.All);
                }
                return dotLayout;
            }
        }

        protected CarouselViewControl CarouselView
        {
            get
            {
                if (carousel == null)
                {
                    carousel = new CarouselViewControl
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };
                    // TwoWay, so a swipe writes the new index back into SelectedPosition, which
                    // repaints the dots, and setting SelectedPosition moves the carousel.
                    carousel.SetBinding(CarouselViewControl.PositionProperty, new Binding
                    {
                        Path = "SelectedPosition",
                        Mode = BindingMode.TwoWay,
                        Source = this
                    });
                    // Fills the whole layout; the other children are drawn over it.
                    AbsoluteLayout.SetLayoutBounds(carousel, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(carousel, AbsoluteLayoutFlags.All);
                }
                return carousel;
            }
        }

        /// <summary>
        /// Default white; passed on to the dot row by the binding set up in DotLayout.
        /// </summary>
        public static readonly BindableProperty DotColorProperty = BindableProperty.Create(
            propertyName: "DotColor",
            returnType: typeof(Color),
            declaringType: typeof(Carousel),
            defaultValue: Color.White,
            defaultBindingMode: BindingMode.OneWay);

        public Color DotColor
        {
            get { return (Color)GetValue(DotColorProperty); }
            set { SetValue(DotColorProperty, value); }
        }

        /// <summary>
        /// Values set through bindings reach the inner carousel through the property-changed
        /// callback, which assigns ItemTemplate; the property-changing callback is empty.
        /// </summary>
        public static BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(Carousel),
            null,
            BindingMode.TwoWay,
            null,
            (bindable, oldValue, newValue) => {
                (bindable as Carousel).ItemTemplate = (DataTemplate)newValue;
            },
            (bindable, oldValue, newValue) => {

            });

        /// <summary>
        /// Stored on the inner carousel rather than in ItemTemplateProperty, so assigning it
        /// directly updates the carousel without changing the bindable property's value.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get => CarouselView.ItemTemplate;
            set => CarouselView.ItemTemplate = value;
        }

        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(Carousel),
            null,
            BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) => {
                var source = bindable as Carousel;
                // A null new value is ignored, so the carousel and dots keep their previous items
                // when the bound source becomes null.
                if (newValue != null)
                {
                    source.ItemsSource = (IEnumerable)newValue;
                }
            },
            (bindable, oldValue, newValue) => { });

        public IEnumerable ItemsSource
        {
            get => CarouselView.ItemsSource;
            set
            {
                CarouselView.ItemsSource = value;
                // Giving the same sequence to the dots makes DotLayout rebuild its row to match
                // the item count.
                DotLayout.ItemsSource = value;
            }
        }

        /// <summary>
        /// Default 0 with TwoWay binding; both callbacks are empty because the carousel and the
        /// dots bind to this value themselves.
        /// </summary>
        public static BindableProperty SelectedPositionProperty = BindableProperty.Create(
            nameof(SelectedPosition),
            typeof(int),
            typeof(Carousel),
            default(int),
            BindingMode.TwoWay,
            null,
            (bindable, oldValue, newValue) => { },
            (bindable, oldValue, newValue) => { });

        public int SelectedPosition
        {
            get => (int)GetValue(SelectedPositionProperty);
            set => SetValue(SelectedPositionProperty, value);
        }
    }
}
