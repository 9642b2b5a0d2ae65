/*
 * Wraps a supplied tab button in a relative layout, lays a badge label over the button's right
 * half, and raises Clicked when the layout is tapped. The badge label is created on first access
 * and bound one-way to this control's bindable properties for text, visibility, size, shape,
 * colour and font, so callers style it only through those properties. Children are not added in
 * the constructor but in OnParentSet, so the stored button must exist by the time the control is
 * parented. Changing CircleShape resets the badge width and height requests to per-shape defaults
 * read from SharelinkApp size tables.
 */
using Sharelink.Data.Abstractions.Enums;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using EventArgs = System.EventArgs;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class MediaOptionTabRelativeLayout : RelativeLayout
    {
        #region Events

        public event EventHandler Clicked;
        #endregion
        #region Fields

        private CircleLabel _badgeLabel;
        private MediaOptionTabButton _tabButton;
        #endregion
        #region Constructors

        public MediaOptionTabRelativeLayout(MediaOptionTabButton tabButton)
        {
            IsClippedToBounds = true;
            HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            VerticalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;
            Padding = 0;
            BackgroundColor = Color.Transparent;
            // Circle equals the property's default, so no change callback runs here and the badge
            // sizes keep their circle defaults.
            CircleShape = CircleLabelShape.Circle;
            // The button is only stored here; OnParentSet adds it to Children.
            _tabButton = tabButton;

            // Taps are caught on the layout itself, and OnParentSet makes both children
            // input-transparent so touches on the button or badge fall through to this recognizer.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Clicked?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tapGestureRecognizer);
        }
        #endregion
        #region Public properties
        public int Index { get; set; }

        /// <summary>
        /// Proxies the wrapped button's colour. With no button, the getter reports White and the
        /// setter does nothing. The setter also skips the write when the colour is unchanged.
        /// </summary>
        public Color TextColor
        {
            get
            {
                if (_tabButton != null)
                {
                    return _tabButton.TextColor;
                }
                return Color.White;
            }
            set
            {
                if (_tabButton != null &&  _tabButton.TextColor != value)
                {
                    _tabButton.TextColor = value;
                }
            }
        }

        public CircleLabel BadgeLabel
        {
            get
            {
                // Built once and cached, so every binding below is set up a single time even
                // though OnParentSet and callers may read this property repeatedly.
                if (_badgeLabel == null)
                {
                    _badgeLabel = new CircleLabel
                    {
                        BackgroundColor = SharelinkApp.GetColor("NormalButtonStartColor"),
                        BorderColor = Color.White,
                        BorderWidth = 1
                    };
                    _badgeLabel.SetBinding(CircleLabel.CircleShapeProperty, new Binding("CircleShape", BindingMode.OneWay, source: this));
                    // Visibility and text both follow BadgeText, so clearing the text or setting
                    // it to "0" hides the badge through BadgeVisibleValueConverter.
                    _badgeLabel.SetBinding(IsVisibleProperty, new Binding("BadgeText", BindingMode.OneWay, converter: new BadgeVisibleValueConverter(), source: this));
                    _badgeLabel.SetBinding(Label.TextProperty, new Binding("BadgeText", BindingMode.OneWay, source: this));
                    _badgeLabel.SetBinding(WidthRequestProperty, new Binding("BadgeWidthRequest", BindingMode.OneWay, source: this));
                    _badgeLabel.SetBinding(HeightRequestProperty, new Binding("BadgeHeightRequest", BindingMode.OneWay, source: this));
                    _badgeLabel.SetBinding(Label.TextColorProperty, new Binding("BadgeTextColor", BindingMode.OneWay, source: this));
                    _badgeLabel.SetBinding(Label.FontSizeProperty, new Binding("BadgeFontSize", BindingMode.OneWay, source: this));
                    _badgeLabel.SetBinding(Label.FontAttributesProperty, new Binding("BadgeFontAttributes", BindingMode.OneWay, source: this));
                }
                return _badgeLabel;
            }
        }

        /// <summary>
        /// An expression-bodied property, so each read calls GetSize again. The four candidates are
        /// passed as one array and GetSize returns one of them.
        /// </summary>
        public static double DefaultCircleSize => SharelinkApp.Size.GetSize(new[] { 35.0, 40, 24, 24 });
        /// <summary>
        /// Serves only as the default for BadgeFontSizeProperty, so it is read once when that
        /// static field is initialized.
        /// </summary>
        private static double DefaultBadgeFontSize
        {
            get
            {
                var defaultBadgeFontSizeConstraints = new[]
                {
                    NamedSize.Small,
                    NamedSize.Small,
                    NamedSize.Micro,
                    NamedSize.Micro
                };
                return SharelinkApp.Font.GetNamedSize(typeof(Label), defaultBadgeFontSizeConstraints);

            }
        }

        public static double DefaultSquircleHeight
        {
            get
            {
                return SharelinkApp.Size.GetSize<double>(new double[] { 30, 30, 20, 20 });
            }
        }
        public static double DefaultSquircleWidth
        {
            get
            {
                return SharelinkApp.Size.GetSize<double>(new double[] { 85, 85, 68, 68 });
            }
        }
        #endregion

        #region Override functions
        /// <summary>
        /// Children are added on the first parent change only, so re-parenting the same control
        /// keeps one button and one badge.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // The button's presence marks that the children were already added, so a second parent
            // change returns early instead of adding duplicates.
            if (Children.Contains(_tabButton))
                return;
            // Without this, the button and badge would take the touch themselves and the layout's
            // tap recognizer would not raise Clicked.
            _tabButton.InputTransparent = true;
            BadgeLabel.InputTransparent = true;
            // The button fills the whole layout, starting at the origin and taking the parent's
            // full width and height.
            Children.Add(
                _tabButton,
                xConstraint: Constraint.RelativeToParent((parent) =>
                {
                    return 0;
                }),
                yConstraint: Constraint.RelativeToParent((parent) =>
                {
                    return 0;
                }),
                widthConstraint: Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width;
                }),
                heightConstraint: Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height;
                })
            );
            // The badge is placed against the button: x at half its width, y at its Y, and both
            // sides half its height. For a 100 by 40 button at y 0, that gives a 20 by 20 badge at
            // (50, 0).
            Children.Add(
                BadgeLabel,
                xConstraint: Constraint.RelativeToView(
                    _tabButton,
                    (parent, sibling) => (sibling.Width)/2),
                yConstraint: Constraint.RelativeToView(
                    _tabButton,
                    (parent, sibling) => (sibling.Y)),
                widthConstraint: Constraint.RelativeToView(
                    _tabButton,
                    (parent, sibling) => (0.5*sibling.Height)),
                heightConstraint: Constraint.RelativeToView(
                    _tabButton,
                    (parent, sibling) => 0.5*sibling.Height)
            );
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
        #endregion
        #region Public Properties
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(MediaOptionTabRelativeLayout), null, BindingMode.OneWay);
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(MediaOptionTabRelativeLayout), null, BindingMode.OneWay);
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        
        /// <summary>
        /// The default is computed once, when this static field is initialized, so
        /// SharelinkApp.Size must already be usable the first time this type is touched.
        /// </summary>
        public static readonly BindableProperty BadgeWidthRequestProperty = BindableProperty.Create(
            "BadgeWidthRequest", typeof(double), typeof(MediaOptionTabRelativeLayout), DefaultCircleSize, propertyChanged: OnBadgeWidthProertyChanged);
        public double BadgeWidthRequest
        {
            get => (double)GetValue(BadgeWidthRequestProperty);
            set => SetValue(BadgeWidthRequestProperty, value);
        }
        public static readonly BindableProperty BadgeHeightRequestProperty = BindableProperty.Create(
            "BadgeHeightRequest", typeof(double), typeof(MediaOptionTabRelativeLayout), DefaultCircleSize, propertyChanged: OnBadgeHeightProertyChanged);

        public double BadgeHeightRequest
        {
            get => (double)GetValue(BadgeHeightRequestProperty);
            set => SetValue(BadgeHeightRequestProperty, value);
        }
        /// <summary>
        /// A new shape runs OnCircleShapePropertyChanged, which overwrites both badge size
        /// requests. To use custom sizes, set CircleShape first and the sizes afterwards, or the
        /// shape change will replace them.
        /// </summary>
        public static readonly BindableProperty CircleShapeProperty = BindableProperty.Create(
            "CircleShape", typeof(CircleLabelShape), typeof(MediaOptionTabRelativeLayout), CircleLabelShape.Circle, propertyChanged: OnCircleShapePropertyChanged);

        public CircleLabelShape CircleShape
        {
            get => (CircleLabelShape)GetValue(CircleShapeProperty);
            set => SetValue(CircleShapeProperty, value);
        }
        /// <summary>
        /// The empty default keeps the badge hidden until a count is supplied.
        /// </summary>
        public static readonly BindableProperty BadgeTextProperty = BindableProperty.Create(
            "BadgeText", typeof(string), typeof(MediaOptionTabRelativeLayout), "", BindingMode.OneWay);

        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }
        public static readonly BindableProperty BadgeTextColorProperty = BindableProperty.Create(
            "BadgeTextColor", typeof(Color), typeof(MediaOptionTabRelativeLayout), Color.White, BindingMode.OneWay);

        public Color BadgeTextColor
        {
            get => (Color)GetValue(BadgeTextColorProperty);
            set => SetValue(BadgeTextColorProperty, value);
        }
        /// <summary>
        /// Like the size defaults, this font-size default is evaluated once at static
        /// initialization rather than on each new control.
        /// </summary>
        public static readonly BindableProperty BadgeFontSizeProperty = BindableProperty.Create(
            "BadgeFontSize", typeof(double), typeof(MediaOptionTabRelativeLayout), DefaultBadgeFontSize, BindingMode.OneWay);

        public double BadgeFontSize
        {
            get => (double)GetValue(BadgeFontSizeProperty);
            set => SetValue(BadgeFontSizeProperty, value);
        }
        public static readonly BindableProperty BadgeFontAttributesProperty = BindableProperty.Create(
            "BadgeFontAttributes", typeof(FontAttributes), typeof(MediaOptionTabRelativeLayout), FontAttributes.Bold, BindingMode.OneWay);

        public FontAttributes BadgeFontAttributes
        {
            get => (FontAttributes)GetValue(BadgeFontAttributesProperty);
            set => SetValue(BadgeFontAttributesProperty, value);
        }
        #endregion
        #region Private functions
        private static void OnBadgeWidthProertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = bindable as MediaOptionTabRelativeLayout;
            if (newValue == null || page == null)
            {
                return;
            }
            var oWidth = (double)oldValue;
            var nWidth = (double)newValue;
        }
        private static void OnBadgeHeightProertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = bindable as MediaOptionTabRelativeLayout;
            if (newValue == null || page == null)
            {
                return;
            }
            var oHeight = (double)oldValue;
            var nHeight = (double)newValue;
        }
        /// <summary>
        /// Runs only when the stored shape actually changes. It writes through the public size
        /// properties, so the badge label picks up the new sizes through its bindings.
        /// </summary>
        private static void OnCircleShapePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = bindable as MediaOptionTabRelativeLayout;
            if (newValue == null || page == null)
            {
                return;
            }
            var newShape = (CircleLabelShape)newValue;
            // Squircle switches to a wider-than-tall badge from DefaultSquircleWidth and
            // DefaultSquircleHeight, Circle restores a square from DefaultCircleSize, and any
            // other shape value leaves the sizes as they were.
            if (newShape == CircleLabelShape.Squircle)
            {
                page.BadgeWidthRequest = DefaultSquircleWidth;
                page.BadgeHeightRequest = DefaultSquircleHeight;
            }
            else if (newShape == CircleLabelShape.Circle)
            {
                page.BadgeWidthRequest = DefaultCircleSize;
                page.BadgeHeightRequest = DefaultCircleSize;
            }
        }
        #endregion
    }
}
