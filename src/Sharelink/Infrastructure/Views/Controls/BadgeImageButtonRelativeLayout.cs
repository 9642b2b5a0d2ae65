using System;
using Sharelink.Data.Abstractions.Enums;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// An ImageButtonStackLayout over a decorative gradient box, with a count badge pinned at the
    /// top of the image's right half. Taps anywhere on the layout raise Clicked; the tab bar makes
    /// the inner button input-transparent so they reach it, the manage tab listens to
    /// ImageButton.Clicked instead.
    /// </summary>
    public class BadgeImageButtonRelativeLayout : RelativeLayout
    {
        public event EventHandler Clicked;

        GradientBoxView _decorativeBox;
        CircleLabel _badgeLabel;

        public BadgeImageButtonRelativeLayout(double labelHeight, double labelWidth, double fontSize, bool isImageOnLeft = false)
        {
            var size = GetSizeRequest(labelHeight, labelWidth, fontSize, isImageOnLeft);
            WidthRequest = size.Item1;
            HeightRequest = size.Item2;
            Padding = 0;
            IsClippedToBounds = true;

            ImageButton = new ImageButtonStackLayout(labelHeight, labelWidth, fontSize, isImageOnLeft);

            Children.Add(DecorativeBox,
                Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
            Children.Add(ImageButton,
                Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
            // A square badge of half the image side, its left edge at the button's centre.
            Children.Add(BadgeLabel,
                Constraint.RelativeToView(ImageButton, (parent, sibling) => sibling.X + sibling.Width / 2),
                Constraint.RelativeToView(ImageButton, (parent, sibling) => sibling.Y),
                Constraint.RelativeToView(ImageButton, (parent, sibling) => ImageButton.NetImageSize / 2),
                Constraint.RelativeToView(ImageButton, (parent, sibling) => ImageButton.NetImageSize / 2));

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Width and height of the layout: those of its ImageButtonStackLayout.
        /// </summary>
        public static Tuple<double, double> GetSizeRequest(double labelHeight, double labelWidth, double fontSize, bool isImageOnLeft = false)
        {
            var size = ImageButtonStackLayout.GetSizeRequest(labelHeight, labelWidth, fontSize, isImageOnLeft);
            return new Tuple<double, double>(size.Item1, size.Item2);
        }

        /// <summary>
        /// Position of the layout in its row (the tab bar uses it as the tab index).
        /// </summary>
        public int Index { get; set; }

        public ImageButtonStackLayout ImageButton { get; }

        public GradientBoxView DecorativeBox => _decorativeBox ?? (_decorativeBox = new GradientBoxView { InputTransparent = true, BackgroundColor = Color.Transparent });

        /// <summary>
        /// Created once; text, text colour, shape and visibility follow this layout's Badge*
        /// properties, so "", null and "0" hide it.
        /// </summary>
        public CircleLabel BadgeLabel
        {
            get
            {
                if (_badgeLabel == null)
                {
                    _badgeLabel = new CircleLabel
                    {
                        BackgroundColor = SharelinkApp.GetColor("NormalButtonStartColor"),
                        BorderColor = Color.White,
                        BorderWidth = 1,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    _badgeLabel.SetBinding(CircleLabel.CircleShapeProperty, new Binding(nameof(CircleShape), BindingMode.OneWay, source: this));
                    _badgeLabel.SetBinding(IsVisibleProperty, new Binding(nameof(BadgeText), BindingMode.OneWay, converter: new BadgeVisibleValueConverter(), source: this));
                    _badgeLabel.SetBinding(Label.TextProperty, new Binding(nameof(BadgeText), BindingMode.OneWay, source: this));
                    _badgeLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(BadgeTextColor), BindingMode.OneWay, source: this));
                }
                return _badgeLabel;
            }
        }

        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(BadgeImageButtonRelativeLayout), "", BindingMode.OneWay);
        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        public static readonly BindableProperty BadgeTextColorProperty = BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(BadgeImageButtonRelativeLayout), Color.White, BindingMode.OneWay);
        public Color BadgeTextColor
        {
            get => (Color)GetValue(BadgeTextColorProperty);
            set => SetValue(BadgeTextColorProperty, value);
        }

        public static readonly BindableProperty CircleShapeProperty = BindableProperty.Create(nameof(CircleShape), typeof(CircleLabelShape), typeof(BadgeImageButtonRelativeLayout), CircleLabelShape.Circle, BindingMode.OneWay);
        public CircleLabelShape CircleShape
        {
            get => (CircleLabelShape)GetValue(CircleShapeProperty);
            set => SetValue(CircleShapeProperty, value);
        }

        /// <summary>
        /// Corner radius, border width and border colour of the decorative box.
        /// </summary>
        public double CornerRadius
        {
            get => DecorativeBox.CornerRadius;
            set => DecorativeBox.CornerRadius = value;
        }

        public double BorderWidth
        {
            get => DecorativeBox.BorderWidth;
            set => DecorativeBox.BorderWidth = value;
        }

        public Color BorderColor
        {
            get => DecorativeBox.BorderColor;
            set => DecorativeBox.BorderColor = value;
        }
    }
}
