/*
 * Builds a full-screen slide carousel in one AbsoluteLayout, with a row of page-indicator dots
 * along the bottom and a skip button near the top-right corner. Each child is created lazily by
 * its property getter, which also sets its bindings and proportional bounds, and the constructor
 * triggers all three. SelectedPosition is the shared state: it is bound two-way to the carousel's
 * Position and one-way into the dot row, so a swipe updates the highlighted dot. ItemsSource is
 * pushed to both the carousel and the dot row so the dot count follows the slide count.
 */
using System.Collections;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    public class Carousel : AbsoluteLayout
    {
        /// <summary>
        /// Backing fields for the lazily built children; each stays null until its getter first
        /// runs, and the constructor makes that happen.
        /// </summary>
        DotLayout dotLayout;
        CarouselViewControl carousel;
        Button button;
        
        public Carousel()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            
            // Order matters here because later children are drawn on top, so the carousel at index
            // 0 stays under the dots and the skip button.
            Children.Add(CarouselView);
            Children.Add(DotLayout);
            Children.Add(Skippy);
        }

        protected Button Skippy
        {
            get
            {
                if (button == null)
                {
                    button = new Button()
                    {
                        Text = "SKIP",
                        TextColor = Color.White,
                        BackgroundColor = Color.Transparent,
                        BorderColor = Color.Transparent,
                        BorderWidth = 0,
                        Opacity = 0.65,
                        FontSize = ViewExtensions.ResolveSize<double>(18,18,12,12)
                    };
                    // These string-path bindings name no source, so they resolve against the
                    // inherited BindingContext, which has to expose SkipCommand and
                    // IsSkipButtonVisible.
                    button.SetBinding(Button.CommandProperty, "SkipCommand");
                    button.SetBinding(Button.IsVisibleProperty, "IsSkipButtonVisible");
                    // With AbsoluteLayoutFlags.All every value is proportional: the width is 17%
                    // and the height 6% of the layout, and x .97 with y .03 places the button near
                    // the top-right corner.
                    SetLayoutBounds(button, new Rectangle(.97, .03, .17, .06));
                    SetLayoutFlags(button, AbsoluteLayoutFlags.All);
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
                    // Bound to this control rather than to the BindingContext and one-way only, so
                    // the dot row reads SelectedPosition and DotColor but never writes them back.
                    dotLayout.SetBinding(DotLayout.SelectedPositionProperty, new Binding(nameof(SelectedPosition), BindingMode.OneWay, source:this));
                    dotLayout.SetBinding(DotLayout.DotColorProperty, new Binding(nameof(DotColor), BindingMode.OneWay, source:this));
                    // Unlike the two bindings above, IsDotLayoutVisible is looked up on the
                    // BindingContext.
                    dotLayout.SetBinding(IsVisibleProperty, "IsDotLayoutVisible");
                    // The row spans the full width at 6% of the height, and y .99 keeps it against
                    // the bottom edge.
                    SetLayoutBounds(dotLayout, new Rectangle(0,.99,1,.06));
                    SetLayoutFlags(dotLayout, AbsoluteLayoutFlags.All);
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
                    carousel = new CarouselViewControl()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    // Two-way so that a swipe writes the new position back into SelectedPosition,
                    // which the dot row then picks up.
                    carousel.SetBinding(CarouselViewControl.PositionProperty, new Binding(nameof(SelectedPosition), BindingMode.TwoWay, source:this));
                    SetLayoutBounds(carousel, new Rectangle(0,0,1,1));
                    SetLayoutFlags(carousel, AbsoluteLayoutFlags.All);
                }
                return carousel;
            }
        }

        public static readonly BindableProperty DotColorProperty = BindableProperty.Create
        (
            nameof(DotColor),
            typeof(Color),
            typeof(Carousel),
            Color.White,
            BindingMode.OneWay
        );

        public Color DotColor
        {
            get { return (Color)GetValue(DotColorProperty); }
            set { SetValue(DotColorProperty, value); }
        }

        public static BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate),
            typeof(DataTemplate),
            typeof(Carousel),
            default(DataTemplate),
            BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) => ((Carousel)bindable).ItemTemplate = (DataTemplate)newValue,
            (bindable, oldValue, newValue) => { });

        public DataTemplate ItemTemplate
        {
            // Read from the inner carousel, not from ItemTemplateProperty, so the two can differ.
            get { return CarouselView.ItemTemplate; }
            set
            {
                CarouselView.ItemTemplate = value;
            }
        }

        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(Carousel),
            default(IEnumerable),
            BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                var carousel = (Carousel) bindable;
                // A null value is skipped, so binding null leaves the previous items in both the
                // carousel and the dot row.
                if (newValue != null) carousel.ItemsSource = (IEnumerable) newValue;
            },
            (bindable, oldValue, newValue) => { });

        public IEnumerable ItemsSource
        {
            get { return CarouselView.ItemsSource; }
            set
            {
                // Both views get the same sequence, which keeps the number of dots equal to the
                // number of slides.
                CarouselView.ItemsSource = value;
                DotLayout.ItemsSource = value;
            }
        }

        public static BindableProperty SelectedPositionProperty = BindableProperty.Create(
            nameof(SelectedPosition),
            typeof(int),
            typeof(Carousel),
            default(int),
            BindingMode.TwoWay);

        public int SelectedPosition
        {
            get { return (int)GetValue(SelectedPositionProperty); }
            set { SetValue(SelectedPositionProperty, value); }
        }
    }
}
