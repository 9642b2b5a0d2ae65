/*
 * Draws one dot per item of a bound sequence in a horizontal row and highlights the dot for the
 * selected position. Setting ItemsSource runs ItemsSourceChanged, which adds dots through
 * CreateDot until the counts match or removes surplus dots. Setting SelectedPosition repaints
 * every dot inactive and then colours the one whose Index matches. On a first run
 * (Settings.Current.FirstRun) CreateDot leaves out the dot for the last item.
 */
using Sharelink.Data.Abstractions;
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Onboarding
{
    public class DotLayout : StackLayout
    {
        private static readonly Color ColorActiveDot = Color.FromHex("#0062CC");
        private static readonly Color ColorInactiveDot = Color.FromHex("#400062CC");

        public DotLayout()
        {
            Orientation = StackOrientation.Horizontal;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
        }

        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(DotLayout),
            null,
            BindingMode.OneWay,
            null,
            (bindable, oldValue, newValue) =>
            {
                (bindable as DotLayout).ItemsSourceChanged();
            },
            (bindable, oldValue, newValue) =>
            {

            });

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);

        }

        public static readonly BindableProperty SelectedPositionProperty =
            BindableProperty.Create(
            nameof(SelectedPosition),
            typeof(int),
            typeof(DotLayout),
            default(int),
            BindingMode.TwoWay,
            null,
            (bindable, oldValue, newValue) =>
            {
                // Every dot is reset before the match is painted, so at most one dot is active; a
                // position with no matching Index, such as the last page on a first run, leaves
                // all dots inactive.
                if (newValue != null)
                {
                    var carouselDotLayout = bindable as DotLayout;
                    foreach (var dot in carouselDotLayout.Children)
                    {
                        (dot as Dot).BackgroundColor = DotLayout.ColorInactiveDot;
                    }
                    var selectedDot = carouselDotLayout.Children.Where(c => (c as Dot).Index == (int)newValue).FirstOrDefault();
                    if (selectedDot != null)
                    {
                        selectedDot.BackgroundColor = DotLayout.ColorActiveDot;
                    }
                }
            },
            (bindable, oldValue, newValue) =>
            {

            });

        public int SelectedPosition
        {
            get => (int)GetValue(SelectedPositionProperty);
            set => SetValue(SelectedPositionProperty, value);
        }

        public static readonly BindableProperty DotSizeProperty = BindableProperty.Create(
            nameof(DotSize),
            typeof(Size),
            typeof(DotLayout),
            new Size(10, 10),
            BindingMode.OneWay);

        public Size DotSize
        {
            get => (Size)GetValue(DotSizeProperty);
            set => SetValue(DotSizeProperty, value);
        }

        public static readonly BindableProperty DotColorProperty =
            BindableProperty.Create(
            nameof(DotColor),
            typeof(Color),
            typeof(DotLayout),
            Color.White,
            BindingMode.OneWay);

        public Color DotColor
        {
            get { return (Color)GetValue(DotColorProperty); }
            set { SetValue(DotColorProperty, value); }
        }


        private Dot CreateDot(int itemsSourceCount)
        {
            // Index is taken from the child count before adding, so dots are numbered 0, 1, 2 in
            // the order they are appended.
            var dot = new Dot
            {
                HeightRequest = DotSize.Height,
                WidthRequest = DotSize.Width,
                Index = Children.Count,
            };

            if (Settings.Current.FirstRun)
            {
                // Example with 4 items on a first run: dots 0, 1 and 2 are added, and on the
                // fourth call 4 - 3 = 1, so that dot is skipped. A later ItemsSourceChanged sees a
                // difference of 1 and skips again, so the row stays at three.
                if (itemsSourceCount - Children.Count != 1) // Don't add the last Dot in the first run
                {
                    Children.Add(dot);
                }
            }
            else
            {
                Children.Add(dot);
            }
            return dot;
        }

        private void ItemsSourceChanged()
        {
            // A null source leaves the existing dots in place.
            if (ItemsSource != null)
            {
                var itemsSourceCount = ItemsSource.Count();
                var difference = itemsSourceCount - Children.Count;
                if (difference > 0)
                {
                    Dot firstDot = null;
                    for (int i = 0; i < difference; i++)
                    {
                        firstDot = CreateDot(itemsSourceCount);
                    }

                    // Set first item as selected
                    firstDot = Children.FirstOrDefault() as Dot;
                    if (firstDot != null)
                    {
                        firstDot.BackgroundColor = ColorActiveDot;
                    }
                }
                else if (difference < 0)
                {
                    for (int i = 0; i < -difference; i++)
                    {
                        Children.RemoveAt(0);
                    }
                }
            }
        }
    }
}
