/*
 * Draws a pill-shaped badge: a rounded box filling the layout with a centred label on top, both
 * bound back to the badge's own bindable properties. Text drives the whole control through two
 * converters: null or empty text hides the badge, and each character beyond the first widens it by
 * a third of the base width. The corner radius is half the height, set at construction and reset
 * whenever HeightRequest changes, so the ends stay round.
 */
using Xamarin.Forms;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Sharelink.Infrastructure.Views.Controls
{
	public class Badge : AbsoluteLayout
	{
		protected RoundedBox Box;
		protected Label Label;

		/// <summary>
		/// The width argument is the base width for one character, height fixes both size and
		/// corner radius, and fs sets the starting font size, replacing the FontSize default.
		/// </summary>
		public Badge(double width, double height, double fs)
		{
			// Box & Text
			Box = new RoundedBox { CornerRadius = height / 2 };
			this.HeightRequest = height;
			// This width only holds until the Text-bound width binding at the end of the
			// constructor takes over.
			this.WidthRequest = width;
			this.FontSize = fs;
			// The binding's source is the badge itself, so the box follows BoxColor whatever the
			// BindingContext is.
			Box.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BoxColor", BindingMode.Default, null, null, null, this));

			// The proportional rectangle with All flags makes the child fill the whole badge; the
			// label below is added the same way, so it is drawn over the box.
			Children.Add(Box, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			Label = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			// Each label binding uses the badge as source, so setting FontSize, FontAttributes,
			// Text or TextColor on the badge restyles the label.
			Label.SetBinding(Label.FontSizeProperty, new Binding("FontSize", BindingMode.OneWay, null, null, null, this));
			Label.SetBinding(Label.FontAttributesProperty, new Binding("FontAttributes", BindingMode.OneWay, null, null, null, this));
			Label.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.OneWay, null, null, null, this));
			Label.SetBinding(Label.TextColorProperty, new Binding("TextColor", BindingMode.OneWay, null, null, null, this));

			Children.Add(Label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			// Binding
			this.SetBinding(VisualElement.WidthRequestProperty, new Binding("Text", BindingMode.OneWay, new BadgeWidthConverter(width), null, null, this));
			// The badge shows only while Text is a non-empty string.
			this.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", BindingMode.OneWay, new BadgeVisibleValueConverter(), null, null, this));
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Keeps the ends round when the height changes after construction; for example, a
			// HeightRequest of 24 gives a corner radius of 12.
			if (propertyName == HeightRequestProperty.PropertyName)
			{
				Box.CornerRadius = this.HeightRequest / 2;
			}
		}

		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(Badge), FontAttributes.None, BindingMode.OneWay, null, null, null, null, null);

		/// <summary>
		/// The empty default text means a new badge stays hidden until Text is set.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Badge), "", BindingMode.OneWay, null, null, null, null, null);

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Default fill colour of the box, bound in the constructor.
		/// </summary>
		public static readonly BindableProperty BoxColorProperty = BindableProperty.Create("BoxColor", typeof(Color), typeof(Badge), Color.FromHex("#FF8F01"), BindingMode.OneWay, null, null, null, null, null);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Badge), Color.Black, BindingMode.OneWay, null, null, null, null, null);

		public Color BoxColor
		{
			get { return (Color)GetValue(BoxColorProperty); }
			set { SetValue(BoxColorProperty, value); }
		}

		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public FontAttributes FontAttributes
		{
			get { return (FontAttributes)GetValue(FontAttributesProperty); }
			set { SetValue(FontAttributesProperty, value); }
		}

		/// <summary>
		/// The default is the platform's small label size, but the constructor always replaces it
		/// with fs.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(Badge), Device.GetNamedSize(NamedSize.Small, typeof(Label)), BindingMode.OneWay, null, null, null, null, null);

		/// <summary>
		/// Returns true only for a non-empty string, so null and non-string values hide the badge;
		/// ConvertBack throws, so the binding works one way only.
		/// </summary>
		private class BadgeVisibleValueConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return !string.IsNullOrEmpty(value as string);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Widens the badge in step with the text length, starting from the width given to the
		/// constructor.
		/// </summary>
		private class BadgeWidthConverter : IValueConverter
		{
			private readonly double baseWidth;
			/// <summary>
			/// Each character after the first adds this fraction of the base width.
			/// </summary>
			private const double widthRatio = 0.33;

			public BadgeWidthConverter(double baseWidth)
			{
				this.baseWidth = baseWidth;
			}

			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				var number = value as string;
				if (number != null && number.Length > 1)
				{
					// With a base width of 20 and text "123", this gives 20 * (1 + 0.33 * 2) =
					// 33.2; null, empty or one-character text keeps the base width.
					return baseWidth * (1 + (widthRatio * (number.Length - 1)));
				}
				return baseWidth;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}
	}
}
