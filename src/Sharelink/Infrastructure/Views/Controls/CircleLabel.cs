/*
 * Text label sized as a circle or other shape, with border, corner and drop-shadow settings held
 * as bindable properties for whatever draws it. The constructor centers the text, turns off
 * wrapping, and takes its size and font from SharelinkApp helpers, each of which picks one of four
 * listed values. OnPropertyChanged keeps width and height equal for the Circle shape and grows
 * both size requests whenever ShadowOffset is assigned.
 */
using System.Collections.Generic;
using Sharelink.Data.Abstractions.Enums;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class CircleLabel : Label
    {
		/// <summary>
		/// This is read on every constructor call, so each new label gets the value GetSize returns
		/// at that moment.
		/// </summary>
		static double DefaultCircleSize => SharelinkApp.Size.GetSize(new List<double> { 35, 44, 24, 24 });

		static Size DefaultShadowOffset => SharelinkApp.Size.GetSize(new List<Size> { new Size(1.5, 5), new Size(1.5, 6), new Size(1.5, 5), new Size(1.5, 5) });

		static double DefaultShadowOpacity => SharelinkApp.Size.GetSize(new List<double> { 0.6, 0.4, 0.6, 0.4 });

		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CircleLabel), 12.0);
		public static readonly BindableProperty CircleShapeProperty = BindableProperty.Create(nameof(CircleShape), typeof(CircleLabelShape), typeof(CircleLabel), CircleLabelShape.Circle);
		public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(CircleLabel), 2.0);
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleLabel), Color.Transparent);
		/// <summary>
		/// The default shadow is black with an alpha byte of 0x78, so it is partly transparent.
		/// </summary>
		public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(CircleLabel), Color.FromHex("#78000000"));
		/// <summary>
		/// DefaultShadowOffset and DefaultShadowOpacity are read only once, when these static
		/// fields are initialized. Later changes in what GetSize returns do not alter these
		/// defaults.
		/// </summary>
		public static readonly BindableProperty ShadowOffsetProperty = BindableProperty.Create(nameof(ShadowOffset), typeof(Size), typeof(CircleLabel), DefaultShadowOffset);
		public static readonly BindableProperty ShadowOpacityProperty = BindableProperty.Create(nameof(ShadowOpacity), typeof(double), typeof(CircleLabel), DefaultShadowOpacity);
		public static readonly BindableProperty ShadowRadiusProperty = BindableProperty.Create(nameof(ShadowRadius), typeof(double), typeof(CircleLabel), 3.0);
		public static readonly BindableProperty HasDropShadowProperty = BindableProperty.Create(nameof(HasDropShadow), typeof(bool), typeof(CircleLabel), true);

		public CircleLabel()
		{
			HorizontalTextAlignment = TextAlignment.Center;
			VerticalTextAlignment = TextAlignment.Center;
			HorizontalOptions = LayoutOptions.CenterAndExpand;
			VerticalOptions = LayoutOptions.CenterAndExpand;

			LineBreakMode = LineBreakMode.NoWrap;
			BackgroundColor = Color.Transparent;

			WidthRequest = DefaultCircleSize;
			HeightRequest = DefaultCircleSize;

			// GetNamedSize gets four named sizes, Small twice then Micro twice, like the
			// four-entry lists used for the size properties.
			var namedSizes = new List<NamedSize> { NamedSize.Small, NamedSize.Small, NamedSize.Micro, NamedSize.Micro };
			FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), namedSizes);
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// For a Circle, setting WidthRequest copies the value to HeightRequest, which keeps
			// the shape square.
			if (propertyName == WidthRequestProperty.PropertyName)
			{
				if (CircleShape == CircleLabelShape.Circle)
					HeightRequest = WidthRequest;
			}
			else if (propertyName == HeightProperty.PropertyName)
			{
				if (CircleShape == CircleLabelShape.Circle)
					WidthRequest = HeightRequest;
			}
			else if (propertyName == ShadowOffsetProperty.PropertyName)
			{
				// The offset is added on each assignment, so setting ShadowOffset twice grows the
				// view twice. The default value raises no change and adds nothing. Trace with size
				// 35 and offset (1.5, 5): HeightRequest becomes 40, then WidthRequest becomes
				// 36.5. For a Circle, that re-enters the WidthRequest branch and sets
				// HeightRequest back to 36.5.
				HeightRequest += ShadowOffset.Height;
				WidthRequest += ShadowOffset.Width;
			}
		}

		public CircleLabelShape CircleShape
		{
			get => (CircleLabelShape) GetValue(CircleShapeProperty);
			set => SetValue(CircleShapeProperty, value);
		}

		public double CornerRadius
		{
			get => (double) GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

		public double BorderWidth
		{
			get => (double) GetValue(BorderWidthProperty);
			set => SetValue(BorderWidthProperty, value);
		}

		public Color BorderColor
		{
			get => (Color) GetValue(BorderColorProperty);
			set => SetValue(BorderColorProperty, value);
		}

		public Color ShadowColor
		{
			get => (Color) GetValue(ShadowColorProperty);
			set => SetValue(ShadowColorProperty, value);
		}

		public Size ShadowOffset
		{
			get => (Size) GetValue(ShadowOffsetProperty);
			set => SetValue(ShadowOffsetProperty, value);
		}

		public double ShadowOpacity
		{
			get => (double) GetValue(ShadowOpacityProperty);
			set => SetValue(ShadowOpacityProperty, value);
		}

		public double ShadowRadius
		{
			get => (double) GetValue(ShadowRadiusProperty);
			set => SetValue(ShadowRadiusProperty, value);
		}

		public bool HasDropShadow
		{
			get => (bool) GetValue(HasDropShadowProperty);
			set => SetValue(HasDropShadowProperty, value);
		}
    }
}
