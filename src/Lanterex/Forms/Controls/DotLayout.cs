/*
 * Keeps a horizontal row of Dot views matched to the size of a bound item sequence and highlights
 * the one at SelectedPosition. Setting ItemsSource runs ItemsSourceChanged, which adds or removes
 * dots until the counts agree. Setting SelectedPosition dims every dot to 0.5 and brightens the
 * one whose Index equals the new value. Every child is cast to Dot, so nothing else may be added
 * to Children.
 */
using System.Collections;
using System.Linq;
using Sharelink.Data.Abstractions;
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    public class DotLayout : StackLayout
    {
        public DotLayout() : base()
        {
            Orientation = StackOrientation.Horizontal;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
        }

        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource),
            typeof(IEnumerable),
            typeof(DotLayout),
            default(IEnumerable),
            BindingMode.OneWay, null,
            (bindable, oldValue, newValue) => ((DotLayout) bindable).ItemsSourceChanged(),
            (bindable, oldValue, newValue) => { });

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static BindableProperty SelectedPositionProperty = BindableProperty.Create(
            nameof(SelectedPosition),
            typeof(int),
            typeof(DotLayout),
            default(int),
            BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                if (newValue != null)
                {
                    var layout = bindable as DotLayout;

                    // Every dot is reset first so that only one stays highlighted; if no Index
                    // matches, for example a position past the last dot, all dots stay dimmed.
                    foreach (var children in layout.Children) ((Dot)children).Opacity = 0.5;

                    var selectedChildren = layout.Children.Where(c => ((Dot)c).Index == (int)newValue).FirstOrDefault();
                    if (selectedChildren != null)
                    {
                        selectedChildren.Opacity = 1;
                    }
                }

            },
            (bindable, oldValue, newValue) => { });

        public int SelectedPosition
        {
            get { return (int) GetValue(SelectedPositionProperty); }
            set { SetValue(SelectedPositionProperty, value); }
        }

        public static readonly BindableProperty DotSizeProperty = BindableProperty.Create
        (
            nameof(DotSize),
            typeof(Size),
            typeof(DotLayout),
            new Size(10, 10),
            BindingMode.OneWay
        );

        public Size DotSize
        {
            get { return (Size) GetValue(DotSizeProperty); }
            set { SetValue(DotSizeProperty, value); }
        }

        public static readonly BindableProperty DotColorProperty = BindableProperty.Create
        (
            nameof(DotColor),
            typeof(Color),
            typeof(DotLayout),
            Color.White,
            BindingMode.OneWay
        );

        public Color DotColor
        {
            get { return (Color)GetValue(DotColorProperty); }
            set { SetValue(DotColorProperty, value); }
        }

        /// <summary>
        /// Index takes the current child count, so dots added one after another get 0, 1, 2 and so
        /// on.
        /// </summary>
        Dot CreateDot(int itemsSourceCount)
        {
            var dot = new Dot()
            {
                HeightRequest = DotSize.Height,
                WidthRequest = DotSize.Width,
                Index =  Children.Count,
            };
            // The dot is added only while there are fewer children than items; otherwise it is
            // returned without being placed in the layout.
            if (itemsSourceCount - Children.Count > 0)
            {
                Children.Add(dot);
            }

            return dot;
        }

        void ItemsSourceChanged()
        {
            // A null sequence leaves the existing dots as they are.
            if (ItemsSource == null)
                return;
            var count = ItemsSource.Count();
            // A positive value means dots are missing and a negative one means there are too many;
            // for example 3 dots and 5 items gives 2, which adds dots with Index 3 and 4.
            var toAdd = count - Children.Count;

            if (toAdd > 0)
            {
                Dot dot = null;
                for (int i = 0; i < toAdd; i++)
                {
                    
                    dot = CreateDot(count);

                }

                // After adding, the first dot is made fully opaque as the initial selection,
                // whatever SelectedPosition currently holds.
                dot = (Dot)Children.FirstOrDefault();
                if (dot != null)
                {
                    dot.Opacity = 1;
                }
            }
            else if (toAdd < 0)
            {
                // Extra dots are taken from the front, so going from 5 items to 2 removes the
                // first three and keeps the dots whose Index is 3 and 4.
                for (int i = 0; i < -toAdd; i++)
                    Children.RemoveAt(0);
            }
        }
    }
}
