// Stand-in for CarouselView.FormsPlugin (CarouselView.FormsPlugin.Abstractions.CarouselViewControl):
// a plain Xamarin.Forms view that keeps its items and position and shows the page of the item at
// that position, made from the item template (a DataTemplateSelector picks it per item).
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowPosition());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowPosition());

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowPosition());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        void ShowPosition()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            // A selector is asked only for an item there is.
            var template = item == null ? null : ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var page = template == null ? null : template.CreateContent() as View;
            if (page != null)
                page.BindingContext = item;
            Content = page;
        }
    }
}
