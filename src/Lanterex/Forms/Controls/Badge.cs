/*
 * Declares four bindable properties on a label subclass: border colour, border width, drop shadow
 * and shape. Each is held in the Forms property store through GetValue and SetValue, so bindings
 * and styles read the same values. Unset, a badge has a transparent zero-width border, no shadow
 * and a circle shape.
 */
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    /// <summary>
    /// Count badge of ImageButton: a label whose border, shape and shadow are kept here for the
    /// platform renderer to draw.
    /// </summary>
    public class Badge : ExtendedLabel
    {
        /// <summary>
        /// OneWay means a bound source updates the badge, but nothing set on the badge flows back.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create
        (
            nameof(BorderColor),
            typeof(Color),
            typeof(Badge),
            Color.Transparent,
            BindingMode.OneWay
        );

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// The default must stay the double literal 0.0, because BindableProperty.Create rejects a
        /// default whose type differs from the declared type.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create
        (
            nameof(BorderWidth),
            typeof(double),
            typeof(Badge),
            0.0,
            BindingMode.OneWay
        );

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public static readonly BindableProperty HasDropShadowProperty = BindableProperty.Create
        (
            nameof(HasDropShadow),
            typeof(bool),
            typeof(Badge),
            false,
            BindingMode.OneWay
        );

        public bool HasDropShadow
        {
            get { return (bool)GetValue(HasDropShadowProperty); }
            set { SetValue(HasDropShadowProperty, value); }
        }

        /// <summary>
        /// The property and its enum type share a name, so BadgeShape.Circle here resolves to the
        /// enum member.
        /// </summary>
        public static readonly BindableProperty BadgeShapeProperty = BindableProperty.Create
        (
            nameof(BadgeShape),
            typeof(BadgeShape),
            typeof(Badge),
            BadgeShape.Circle,
            BindingMode.OneWay
        );

        public BadgeShape BadgeShape
        {
            get { return (BadgeShape)GetValue(BadgeShapeProperty); }
            set { SetValue(BadgeShapeProperty, value); }
        }
    }
}
