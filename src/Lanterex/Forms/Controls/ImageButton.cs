/*
 * Builds a composite button as an AbsoluteLayout that stacks four lazily created layers: a visible
 * ExtendedButton, a stack holding an image and a label, a Badge, and a transparent facade
 * ExtendedButton on top. Many public bindable properties reach the inner controls through one-way
 * bindings set up in the lazy getters. Some change handlers also write to an inner control
 * directly, or call UpdateButtonContentLayout and UpdateLayoutFlags to rearrange children and
 * bounds. Which inner button owns the command and raises the public events depends on the
 * platform: ButtonControl on Android, the facade elsewhere. The layers join the visual tree in
 * OnParentSet, and the public events re-raise inner events with this control as sender.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Xamarin.Forms;
using DevicePlatform = Lanterex.Platform.Abstractions.Platform;
namespace Lanterex.Forms.Controls
{
    /// <summary>
    /// Version of Graphical Button that uses ExtendedImage
    /// </summary>

    public class ImageButton : AbsoluteLayout
    {
        /// <summary>
        /// Backing fields for the lazily built child controls. Each is created on first access
        /// through its private property below and then reused, so every handler and binding works
        /// with the same instance.
        /// </summary>
        private ButtonContentStackLayout buttonContentStackLayout;
        private ExtendedImage imageControl;
        private ExtendedButton buttonControl;
        private ExtendedButton facadButton;
        private ExtendedLabel textControl;
        private Badge badgeControl;
        /// <summary>
        /// Delegate lists behind the public Released, Pressed, Clicked and LongPressed events. The
        /// explicit add and remove accessors store subscribers here, and the On* methods invoke
        /// them.
        /// </summary>
        private EventHandler longPressedEventHandler;
        private EventHandler clickedEventHandler;
        private EventHandler pressedEventHandler;
        private EventHandler releasedEventHandler;
        /// <summary>
        /// Default width and height for the badge, used by BadgeHeightRequestProperty and
        /// BadgeWidthRequestProperty. It hands four candidate sizes to ViewExtensions.ResolveSize.
        /// As a static expression-bodied property it calls ResolveSize on each read; here that
        /// happens when the property defaults are created.
        /// </summary>
        private static double DefaultBadgeSize => ViewExtensions.ResolveSize<double>(35d, 35d, 24d, 24d);
        /// <summary>
        /// gets and sets the command parameter on Button
        /// </summary>
        /// <returns>binable property of object type</returns>
        public static readonly BindableProperty CommandParameterProperty =
         BindableProperty.Create(propertyName: "CommandParameter",
                                returnType: typeof(object),
                                declaringType: typeof(ImageButton),
                                defaultValue: null,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    // The handler is shared through the static property object, so
                                    // it casts the bindable back to ImageButton and ignores
                                    // anything else.
                                    var button = bindable as ImageButton;
                                    if (button == null) return;
                                    // The parameter goes to the inner button that owns the command
                                    // on this platform: ButtonControl on Android, FacadButton
                                    // elsewhere. That same button also binds CommandParameter
                                    // one-way in its lazy getter, so both paths deliver the same
                                    // value.
                                    if (CrossDevice.Current.Info.Platform == DevicePlatform.Android)
                                        button.ButtonControl.CommandParameter = newValue;
                                    else
                                        button.FacadButton.CommandParameter = newValue;
                                });
        /// <summary>
        /// Wrapper over CommandParameterProperty; SetValue raises the handler above only when the
        /// new value differs from the stored one.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// gets and sets the ICommand on Button
        /// </summary>
        /// <returns>binable property of ICommand type</returns>
        public static readonly BindableProperty CommandProperty =
         BindableProperty.Create(propertyName: "Command",
                                returnType: typeof(ICommand),
                                declaringType: typeof(ImageButton),
                                defaultValue: null,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if (button == null) return;
                                    // Follows the same platform split as CommandParameter, so the
                                    // command and its parameter always land on the same inner
                                    // button.
                                    if (CrossDevice.Current.Info.Platform == DevicePlatform.Android)
                                        button.ButtonControl.Command = (ICommand)newValue;
                                    else
                                        button.FacadButton.Command = (ICommand)newValue;
                                });
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets and sets the FontAttributes of the badge control
        /// </summary>
        /// <returns>item of type FontAttributes</returns>
        public static readonly BindableProperty BadgeFontAttributesProperty =
         BindableProperty.Create(propertyName: "BadgeFontAttributes",
                                returnType: typeof(FontAttributes),
                                declaringType: typeof(ImageButton),
                                defaultValue: FontAttributes.Bold,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Writes to the badge in addition to the BadgeFontAttributes
                                    // binding in BadgeControl. Reading BadgeControl here builds
                                    // the badge if it does not exist yet.
                                    button.BadgeControl.FontAttributes = (FontAttributes)newValue;
                                });
        public FontAttributes BadgeFontAttributes
        {
            get => (FontAttributes)GetValue(BadgeFontAttributesProperty);
            set { SetValue(BadgeFontAttributesProperty, value); }
        }

        /// <summary>
        /// Gets and sets the width of the BadgeControl border
        /// </summary>
        /// <returns>item of type double</returns>
        public static readonly BindableProperty BadgeBorderWidthProperty =
         BindableProperty.Create(propertyName: "BadgeBorderWidth",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: 1.5,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // BadgeControl has no binding for BorderWidth, so this handler
                                    // is the only route by which the value reaches the badge. It
                                    // runs only when the value changes.
                                    button.BadgeControl.BorderWidth = (double)newValue;
                                });
        public double BadgeBorderWidth
        {
            get => (double)GetValue(BadgeBorderWidthProperty);
            set => SetValue(BadgeBorderWidthProperty, value);
        }

        /// <summary>
        /// Gets and sets the shape of the badge
        /// </summary>
        /// <returns>an item of BadgeShape type</returns>
        public static readonly BindableProperty BadgeShapeProperty =
        BindableProperty.Create(propertyName: "BadgeShape",
                                returnType: typeof(BadgeShape),
                                declaringType: typeof(ImageButton),
                                defaultValue: BadgeShape.Circle,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Both this direct write and the BadgeShape binding in
                                    // BadgeControl carry the same value to the badge.
                                    button.BadgeControl.BadgeShape = (BadgeShape)newValue;
                                });
        public BadgeShape BadgeShape
        {
            get => (BadgeShape)GetValue(BadgeShapeProperty);
            set { SetValue(BadgeShapeProperty, value); }
        }

        /// <summary>
        ///  Gets and sets the color of the badge border
        /// </summary>
        /// <returns>an item of type Color</returns>
        public static readonly BindableProperty BadgeBorderColorProperty =
        BindableProperty.Create(propertyName: "BadgeBorderColor",
                                returnType: typeof(Color),
                                declaringType: typeof(ImageButton),
                                defaultValue: Color.White,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // BadgeControl's initializer also starts the border white;
                                    // later values arrive through this write and the
                                    // BadgeBorderColor binding.
                                    button.BadgeControl.BorderColor = (Color)newValue;
                                });
        public Color BadgeBorderColor
        {
            get => (Color)GetValue(BadgeBorderColorProperty);
            set { SetValue(BadgeBorderColorProperty, value); }
        }

        /// <summary>
        /// gets and sets the badge control background color
        /// </summary>
        /// <returns>an item of type Color </returns>
        public static readonly BindableProperty BadgeBackgroundColorProperty =
        BindableProperty.Create(propertyName: "BadgeBackgroundColor",
                                returnType: typeof(Color),
                                declaringType: typeof(ImageButton),
                                defaultValue: Color.Red,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // The badge initializer sets a background color of its own.
                                    // This property reaches the badge by this write and by the
                                    // BadgeBackgroundColor binding.
                                    button.BadgeControl.BackgroundColor = (Color)newValue;
                                });
        public Color BadgeBackgroundColor
        {
            get => (Color)GetValue(BadgeBackgroundColorProperty);
            set { SetValue(BadgeBackgroundColorProperty, value); }
        }

        /// <summary>
        /// get and sets the Border opacity
        /// </summary>
        /// <returns>an item of type double</returns>
        public static readonly BindableProperty BorderOpacityProperty =
        BindableProperty.Create(propertyName: "BorderOpacity",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: 1d,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    // The handler only checks its inputs. The opacity reaches
                                    // ButtonControl through its BorderOpacity binding, while
                                    // FacadButton keeps its fixed BorderOpacity of 0.
                                    if ((newValue == null) || (button == null)) return;
                                });
        public double BorderOpacity
        {
            get => (double)GetValue(BorderOpacityProperty);
            set { SetValue(BorderOpacityProperty, value); }
        }

        /// <summary>
        /// Gets and sets the X coordinate of badge 
        /// </summary>
        /// <returns>item of type double</returns>
        public static readonly BindableProperty BadgeLocationXProperty =
         BindableProperty.Create(propertyName: "BadgeLocationX",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: 1d,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // UpdateLayoutFlags places the badge with
                                    // AbsoluteLayoutFlags.PositionProportional, so these
                                    // coordinates are proportional and the badge moves when its
                                    // bounds are recomputed. With the defaults X = 1 and Y = 0,
                                    // the badge's right edge meets the control's right edge and
                                    // its top meets the top, putting it in the top-right corner.
                                    button.UpdateLayoutFlags();
                                });
        public double BadgeLocationX
        {
            get => (double)GetValue(BadgeLocationXProperty);
            set { SetValue(BadgeLocationXProperty, value); }
        }

        /// <summary>
        ///  Gets and sets the Y coordinate of badge
        /// </summary>
        /// <returns>item of type double</returns>
        public static readonly BindableProperty BadgeLocationYProperty =
            BindableProperty.Create(propertyName: "BadgeLocationY",
                                    returnType: typeof(double),
                                    declaringType: typeof(ImageButton),
                                    defaultValue: 0d,
                                    defaultBindingMode: BindingMode.TwoWay,
                                    validateValue: null,
                                    propertyChanged: (bindable, oldValue, newValue) =>
                                    {
                                        var button = bindable as ImageButton;
                                        if ((newValue == null) || (button == null)) return;
                                        // Same recomputation as for BadgeLocationX. Y = 0 pins the
                                        // badge's top to the control's top, Y = 1 pins its bottom
                                        // to the bottom, and values in between spread across the
                                        // free height.
                                        button.UpdateLayoutFlags();
                                    });
        public double BadgeLocationY
        {
            get => (double)GetValue(BadgeLocationYProperty);
            set { SetValue(BadgeLocationYProperty, value); }
        }

        /// <summary>
        /// Gets and sets the LineBreakMode
        /// </summary>
        /// <returns> an intem of type LineBreakMode</returns>
        public static readonly BindableProperty LineBreakModeProperty =
        BindableProperty.Create(propertyName: "LineBreakMode",
                                returnType: typeof(LineBreakMode),
                                declaringType: typeof(ImageButton),
                                defaultValue: LineBreakMode.WordWrap,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Applies to TextControl only; the badge's text is not
                                    // affected.
                                    button.TextControl.LineBreakMode = (LineBreakMode)newValue;
                                });
        public LineBreakMode LineBreakMode
        {
            get => (LineBreakMode)GetValue(LineBreakModeProperty);
            set => SetValue(LineBreakModeProperty, value);
        }

        /// <summary>
        /// Gets and sets the FontSize of the badge
        /// </summary>
        /// <returns>an item of type double</returns>
        public static readonly BindableProperty BadgeFontSizeProperty =
             BindableProperty.Create(propertyName: "BadgeFontSize",
                                    returnType: typeof(double),
                                    declaringType: typeof(ImageButton),
                                    defaultValue: DefaultFontSize,
                                    defaultBindingMode: BindingMode.TwoWay,
                                    validateValue: null,
                                    propertyChanged: (bindable, oldValue, newValue) =>
                                    {
                                        var button = bindable as ImageButton;
                                        if ((newValue == null) || (button == null)) return;
                                        // Defaults to DefaultFontSize, the same default as the
                                        // main FontSize, so badge text and button text start at
                                        // equal sizes.
                                        button.BadgeControl.FontSize = (double)newValue;
                                    });
        public double BadgeFontSize
        {
            get => (double)GetValue(BadgeFontSizeProperty);
            set => SetValue(BadgeFontSizeProperty, value);
        }

        /// <summary>
        /// Gets and sets the TextColor of the badge
        /// </summary>
        /// <returns>an item of type Color</returns> 
        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.Create(propertyName: "BadgeTextColor",
                                    returnType: typeof(Color),
                                    declaringType: typeof(ImageButton),
                                    defaultValue: Color.White,
                                    defaultBindingMode: BindingMode.TwoWay,
                                    validateValue: null,
                                    propertyChanged: (bindable, oldValue, newValue) =>
                                    {
                                        var button = bindable as ImageButton;
                                        if ((newValue == null) || (button == null)) return;
                                        button.BadgeControl.TextColor = (Color)newValue;
                                    });
        public Color BadgeTextColor
        {
            get => (Color)GetValue(BadgeTextColorProperty);
            set => SetValue(BadgeTextColorProperty, value);
        }

        /// <summary>
        /// Gets and sets the HeightRequest of the badge 
        /// </summary>
        /// <returns> an item of type double</returns>
        public static readonly BindableProperty BadgeHeightRequestProperty =
         BindableProperty.Create(propertyName: "BadgeHeightRequest",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: DefaultBadgeSize,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // The new height must be on BadgeControl before
                                    // UpdateLayoutFlags runs, because the badge's bounds take
                                    // their size from BadgeControl.HeightRequest rather than from
                                    // this property.
                                    button.BadgeControl.HeightRequest = (double)newValue;
                                    button.UpdateLayoutFlags();
                                });
        public double BadgeHeightRequest
        {
            get => (double)GetValue(BadgeHeightRequestProperty);
            set => SetValue(BadgeHeightRequestProperty, value);
        }

        /// <summary>
        /// Gets and sets the WidthRequest of the badge
        /// </summary>
        /// <returns>item of type double</returns>
        public static readonly BindableProperty BadgeWidthRequestProperty =
         BindableProperty.Create(propertyName: "BadgeWidthRequest",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: DefaultBadgeSize,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Same order as for the height. UpdateLayoutFlags reads
                                    // BadgeControl.WidthRequest, so a width of 30 must be written
                                    // first to give badge bounds 30 wide.
                                    button.BadgeControl.WidthRequest = (double)newValue;
                                    button.UpdateLayoutFlags();
                                });
        public double BadgeWidthRequest
        {
            get => (double)GetValue(BadgeWidthRequestProperty);
            set => SetValue(BadgeWidthRequestProperty, value);
        }

        /// <summary>
        /// Gets and sets the BadgeText if a badge preset is needed. BadgeText's alignment is always set to horizontal -> center and vertical -> center
        /// </summary>
        /// <returns>item of type string </returns>
        public static readonly BindableProperty BadgeTextProperty =
         BindableProperty.Create(propertyName: "BadgeText",
                                returnType: typeof(string),
                                declaringType: typeof(ImageButton),
                                defaultValue: string.Empty,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Visibility comes separately from the BadgeText binding
                                    // through BadgeVisibleValueConverter, so an empty string
                                    // clears the text and also hides the badge. A null value
                                    // returns early here, but the visibility binding still hides
                                    // the badge.
                                    button.BadgeControl.Text = (string)newValue;
                                    button.UpdateLayoutFlags();
                                });
        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        } 

        /// <summary>
        /// Gets and sets the FontAtributes that will handle the Label properties of the button
        /// </summary>
        /// <returns>item of type FontAttributes</returns>
        public static readonly BindableProperty FontAttributesProperty =
         BindableProperty.Create(propertyName: "FontAttributes",
                                returnType: typeof(FontAttributes),
                                declaringType: typeof(ImageButton),
                                defaultValue: FontAttributes.None,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Sets the label's font attributes; the badge uses
                                    // BadgeFontAttributes instead.
                                    button.TextControl.FontAttributes = (FontAttributes)newValue;
                                });
        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set { SetValue(FontAttributesProperty, value); }
        }
        
        /// <summary>
        /// Gets and sets the background gradient of the relevant button control
        /// </summary>
        /// <returns> item of type GradientBackground</returns>
        public static readonly BindableProperty BackgroundGradientProperty =
        BindableProperty.Create(propertyName: "BackgroundGradient",
                                returnType: typeof(GradientBackground),
                                declaringType: typeof(ImageButton),
                                defaultValue: default(GradientBackground),
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Only the visible ButtonControl receives the gradient.
                                    // FacadButton keeps the all-transparent gradient from
                                    // GetFacadBackground.
                                    button.ButtonControl.BackgroundGradient = (GradientBackground)newValue;
                                });
        public GradientBackground BackgroundGradient
        {
            get => (GradientBackground)GetValue(BackgroundGradientProperty);
            set { SetValue(BackgroundGradientProperty, value); }
        }

        /// <summary>
        /// Gets and sets the corner radius of the button control
        /// </summary>
        /// <returns>item of type int</returns>
        public static readonly BindableProperty CornerRadiusProperty =
         BindableProperty.Create(propertyName: "CornerRadius",
                                returnType: typeof(int),
                                declaringType: typeof(ImageButton),
                                defaultValue: 4,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Both inner buttons bind CornerRadius, so the facade keeps
                                    // the same shape as the visible button; this direct write
                                    // reaches ButtonControl only.
                                    button.ButtonControl.CornerRadius = (int)newValue;
                                });
        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Gets and Sets the Border width of the button control
        /// </summary>
        /// <returns>an item of type double</returns>
        public static readonly BindableProperty BorderWidthProperty =
        BindableProperty.Create(propertyName: "BorderWidth",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: 1.5,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    // There is no direct write here. Both ButtonControl and
                                    // FacadButton bind BorderWidth, so the border width is the
                                    // same on both layers.
                                    if ((newValue == null) || (button == null)) return;
                                });
        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        /// <summary>
        /// Gets and sets the color of the button border
        /// </summary>
        /// <returns>an item of type Color</returns>
        public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(propertyName: "BorderColor",
                                returnType: typeof(Color),
                                declaringType: typeof(ImageButton),
                                defaultValue: Color.Transparent,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    // Only ButtonControl binds BorderColor; FacadButton's border
                                    // stays transparent.
                                    if ((newValue == null) || (button == null)) return;
                                });
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// Gets and sets the HasDropShadow property of the badge control
        /// </summary>
        /// <returns>an item of type bool</returns>
        public static readonly BindableProperty BadgeHasDropShadowProperty =
         BindableProperty.Create(propertyName: "BadgeHasDropShadow",
                                returnType: typeof(bool),
                                declaringType: typeof(ImageButton),
                                defaultValue: false,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Sets the badge's shadow flag; how the shadow is drawn is up
                                    // to Badge.
                                    button.BadgeControl.HasDropShadow = (bool)newValue;
                                });
        public bool BadgeHasDropShadow
        {
            get => (bool)GetValue(BadgeHasDropShadowProperty);
            set => SetValue(BadgeHasDropShadowProperty, value);
        }

        /// <summary>
        /// gets and sets the HeightRequest of the ImageCOntrol
        /// </summary>
        /// <returns>item of type double</returns>
        public static readonly BindableProperty ImageHeightRequestProperty =
        BindableProperty.Create(propertyName: "ImageHeightRequest",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: DefaultImageSize,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Keeps the image square: a height of 40 writes 40 to both
                                    // HeightRequest and WidthRequest of ImageControl. ImageControl
                                    // also binds each request to its own property in its getter.
                                    button.ImageControl.HeightRequest = (double)newValue;
                                    button.ImageControl.WidthRequest = (double)newValue;
                                });
        public double ImageHeightRequest
        {
            get => (double)GetValue(ImageHeightRequestProperty);
            set => SetValue(ImageHeightRequestProperty, value);
        }

        /// <summary>
        /// Gets and sets the WidthRequest of the Image control
        /// </summary>
        /// <returns>an item of type double</returns>
        public static readonly BindableProperty ImageWidthRequestProperty =
         BindableProperty.Create(propertyName: "ImageWidthRequest",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: DefaultImageSize,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Mirror of ImageHeightRequest: the width is copied into both
                                    // dimensions, so 60 gives a 60 by 60 request.
                                    button.ImageControl.WidthRequest = (double)newValue;
                                    button.ImageControl.HeightRequest = (double)newValue;
                                });
        public double ImageWidthRequest
        {
            get => (double)GetValue(ImageWidthRequestProperty);
            set => SetValue(ImageWidthRequestProperty, value);
        }

        /// <summary>
        /// gets and sets the ImageSource of the image being used
        /// </summary>
        /// <returns> an item of ImageSource type</returns>
        public static readonly BindableProperty ImageProperty =
        BindableProperty.Create(propertyName: "Image",
                                returnType: typeof(ImageSource),
                                declaringType: typeof(ImageButton),
                                defaultValue: null,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if (button == null) return;
                                    // A null image lays the content out as None, text only,
                                    // while ImagePosition keeps its value for a new image set
                                    // later.
                                    var imagePosition = button.ImagePosition;
                                    if (newValue == null)
                                    {
                                        imagePosition = ButtonContentStackLayout.ImagePosition.None;
                                    }
                                    // Source is written here as well as through the Image binding.
                                    // The as cast turns any value that is not an ImageSource into
                                    // null.
                                    button.ImageControl.Source = (newValue as ImageSource);
                                    // Children are rearranged first. UpdateLayoutFlags then sets
                                    // orientation from the stored ImagePosition, which for a null
                                    // image can still be Left or Right even though only text
                                    // remains.
                                    button.UpdateButtonContentLayout(imagePosition);
                                    button.UpdateLayoutFlags();
                                });
        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// gets and sets the Horizonatal text alignment
        /// </summary>
        /// <returns>an item of type TextAlignment</returns>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
        BindableProperty.Create(propertyName: "HorizontalTextAlignment",
                                returnType: typeof(TextAlignment),
                                declaringType: typeof(ImageButton),
                                defaultValue: TextAlignment.Center,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    button.HorizontalTextAlignment = (TextAlignment)newValue;
                                });
        public TextAlignment HorizontalTextAlignment 
        {
            get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        /// <summary>
        /// gets and sets the vertical text alignment
        /// </summary>
        /// <returns> an item of type TextAlignment</returns> 
        public static readonly BindableProperty VerticalTextAlignmentProperty =
        BindableProperty.Create(propertyName: "VerticalTextAlignment",
                                returnType: typeof(TextAlignment),
                                declaringType: typeof(ImageButton),
                                defaultValue: TextAlignment.Center,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    button.VerticalTextAlignment = (TextAlignment)newValue;
                                });
        public TextAlignment VerticalTextAlignment
        {
            get => (TextAlignment)GetValue(VerticalTextAlignmentProperty);
            set => SetValue(VerticalTextAlignmentProperty, value);
        }

        /// <summary>
        /// gets and sets the ContentAlignment
        /// </summary>
        /// <returns>an item of ContentAlignment type</returns>
        public static readonly BindableProperty ContentAlignmentProperty =
        BindableProperty.Create(propertyName: "ContentAlignment",
                                returnType: typeof(ButtonContentStackLayout.ContentAlignment),
                                declaringType: typeof(ImageButton),
                                defaultValue: ButtonContentStackLayout.ContentAlignment.Center,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // Alignment is applied only in UpdateLayoutFlags, which maps
                                    // it to the content stack's HorizontalOptions and
                                    // VerticalOptions; nothing binds it.
                                    button.UpdateLayoutFlags();
                                });
        public ButtonContentStackLayout.ContentAlignment ContentAlignment
        {
            get => (ButtonContentStackLayout.ContentAlignment)GetValue(ContentAlignmentProperty);
            set => SetValue(ContentAlignmentProperty, value);
        }

        /// <summary>
        /// gets and sets the IsActive input
        /// </summary>
        /// <returns>an item of type bool</returns>
        public static readonly BindableProperty IsActiveProperty =
        BindableProperty.Create(propertyName: "IsActive",
                                returnType: typeof(bool),
                                declaringType: typeof(ImageButton),
                                defaultValue: false,
                                defaultBindingMode: BindingMode.Default,
                                validateValue: null,
                                propertyChanged: OnIsActivePropertyChanged);
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
        /// <summary>
        /// Switches this control's BackgroundColor between two fixed colors, one for false and one
        /// for true. ButtonControl binds its BackgroundColor to this control's, so the visible
        /// inner button takes the same color. IsActivelySelectedColor and
        /// IsNotActivelySelectedColor play no part here.
        /// </summary>
        private static void OnIsActivePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = bindable as ImageButton;
            if (newValue == null || button == null) return;

            if (!(bool)newValue)
                button.BackgroundColor = Color.FromHex("#00003166");
            else
                button.BackgroundColor = Color.FromHex("#4DF2F7FC");
        }

        /// <summary>
        /// gets and sets the color the ImageButton is supposed to take when it is actively selected
        /// </summary>
        /// <returns>an item of Color type</returns>
        public static readonly BindableProperty IsActivelySelectedColorProperty =
        BindableProperty.Create(propertyName: "IsActivelySelectedColor",
                                returnType: typeof(Color),
                                declaringType: typeof(ImageButton),
                                defaultValue: Color.FromHex("#80418DDB"),
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null);
        /// <summary>
        /// There is no change handler. The value reaches ButtonControl only, through its
        /// IsActivelySelectedColor binding.
        /// </summary>
        public Color IsActivelySelectedColor
        {
            get => (Color)GetValue(IsActivelySelectedColorProperty);
            set => SetValue(IsActivelySelectedColorProperty, value);
        }

        /// <summary>
        /// gets and sets the color the ImageButton is supposed to take when it is not actively selected
        /// </summary>
        /// <returns>item of type Color</returns>
        public static readonly BindableProperty IsNotActivelySelectedColorProperty =
        BindableProperty.Create(propertyName: "IsNotActivelySelectedColor",
                                returnType: typeof(Color),
                                declaringType: typeof(ImageButton),
                                defaultValue: Color.Transparent,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null);
        public Color IsNotActivelySelectedColor
        {
            get => (Color)GetValue(IsNotActivelySelectedColorProperty);
            set => SetValue(IsNotActivelySelectedColorProperty, value);
        }

        /// <summary>
        /// gets and sets the IsActivelySelectedProperty
        /// </summary>
        /// <returns>item of type bool</returns>
        public static readonly BindableProperty IsActivelySelectedProperty =
                BindableProperty.Create(nameof(IsActivelySelected), typeof(bool), typeof(ImageButton), false, BindingMode.TwoWay);
        /// <summary>
        /// Bound one-way into both ButtonControl and FacadButton and has no handler of its own; the
        /// visual effect of the flag is left to ExtendedButton.
        /// </summary>
        public bool IsActivelySelected
        {
            get { return (bool)GetValue(IsActivelySelectedProperty); }
            set { SetValue(IsActivelySelectedProperty, value); }
        }

        /// <summary>
        /// gets and sets the text of the Button control
        /// </summary>
        public static readonly BindableProperty TextProperty =
        BindableProperty.Create(propertyName: "Text",
                                returnType: typeof(string),
                                declaringType: typeof(ImageButton),
                                defaultValue: "",
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if (button == null) return;
                                    // A null text is stored as an empty string, so code that later
                                    // tests Text sees empty rather than null.
                                    if (newValue != null)
                                        button.Text = (string)newValue;
                                    else
                                        button.Text = string.Empty;
                                    // Adding or removing the text changes how many children the
                                    // content stack needs, so the arrangement is rechecked with
                                    // the current ImagePosition. The flags are then recomputed,
                                    // which also handles the empty-content case when both text and
                                    // image are gone.
                                    button.UpdateButtonContentLayout(button.ImagePosition);
                                    button.UpdateLayoutFlags();
                                });
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// gets and sets the text color of the button control
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(propertyName: nameof(TextColor),
                                returnType: typeof(Color),
                                declaringType: typeof(ImageButton),
                                defaultValue: Color.Black,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    button.TextColor = (Color)newValue;
                                });
        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// gets and sets the size of the font of the control text display
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(propertyName: nameof(FontSize),
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: DefaultFontSize,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    button.FontSize = (double)newValue;
                                });
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Should a badge be used as a subview to the ImageCommandButton?
        /// </summary>
        /// <returns>item of type bool that must either be true of false</returns>
        public static readonly BindableProperty WillUseBadgeProperty =
              BindableProperty.Create(propertyName: nameof(WillUseBadge),
                                      returnType: typeof(bool),
                                      declaringType: typeof(ImageButton),
                                      defaultValue: false,
                                      defaultBindingMode: BindingMode.TwoWay,
                                      validateValue: null,
                                      propertyChanged: (bindable, oldValue, newValue) =>
                                      {
                                          var button = bindable as ImageButton;
                                          if ((newValue == null) || (button == null)) return;
                                          // Toggling the badge resizes both inner buttons in
                                          // UpdateLayoutFlags. Whether the badge shows depends on
                                          // BadgeText, not on this flag.
                                          button.UpdateLayoutFlags();
                                      });
        public bool WillUseBadge
        {
            get => (bool)GetValue(WillUseBadgeProperty);
            set { SetValue(WillUseBadgeProperty, value); }
        }

        /// <summary>
        /// Gets and sets the spacing between image and text controls
        /// </summary>
        /// <returns>item of type double</returns>
        public static readonly BindableProperty ImageSpacingProperty =
         BindableProperty.Create(propertyName: "ImageSpacing",
                                returnType: typeof(double),
                                declaringType: typeof(ImageButton),
                                defaultValue: DefaultImageSpacing,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    // UpdateLayoutFlags also copies ImageSpacing into Spacing, so
                                    // the two stay in step whichever runs last.
                                    button.ButtonContentLayoutControl.Spacing = (double)newValue;
                                });
        public double ImageSpacing
        {
            get => (double)GetValue(ImageSpacingProperty);
            set => SetValue(ImageSpacingProperty, value);  
        }  

                /// <summary>
        /// Gets and sets the image position to determine arrangement of content controls
        /// </summary>
        /// <returns>an item of type ImagePosition</returns>
        public static readonly BindableProperty ImagePositionProperty =
        BindableProperty.Create(propertyName: "ImagePosition",
                                returnType: typeof(ButtonContentStackLayout.ImagePosition),
                                declaringType: typeof(ImageButton),
                                defaultValue: ButtonContentStackLayout.ImagePosition.Top,
                                defaultBindingMode: BindingMode.TwoWay,
                                validateValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var button = bindable as ImageButton;
                                    if ((newValue == null) || (button == null)) return;
                                    var newImagePosition = (ButtonContentStackLayout.ImagePosition)newValue;
                                    // Reorders the children first. UpdateLayoutFlags then sets the
                                    // stack orientation: vertical for Top, Bottom and None,
                                    // horizontal for Left and Right.
                                    button.UpdateButtonContentLayout(newImagePosition);
                                    button.UpdateLayoutFlags();
                                });
        public ButtonContentStackLayout.ImagePosition ImagePosition
        {
            get => (ButtonContentStackLayout.ImagePosition)GetValue(ImagePositionProperty);
            set => SetValue(ImagePositionProperty, value);
        }
        /// <summary>
        /// Decides whether the content stack's children must be rebuilt for the given image
        /// position, and if so clears and refills it. The expected child count is one for a
        /// non-empty Text plus one for a non-null Image, and it is compared with the current count.
        /// The order is then checked: image before text for Top or Left, text before image for
        /// Right or Bottom. None always rebuilds. The position passed in can differ from
        /// ImagePosition, since the Image handler passes None for a null image.
        /// </summary>
        private void UpdateButtonContentLayout(ButtonContentStackLayout.ImagePosition newImagePosition)
        {
            var willUpdateContentLayout = false;
            //Children Count
            var buttonContentControlCount = ButtonContentLayoutControl.Children.Count;
            var countShouldBe = 0;
            // The lambdas read Text and Image again at each call, so every check below uses the
            // current property values.
            System.Func<bool> hasText = () => { return (!string.IsNullOrEmpty(Text)); };
            System.Func<bool> hasImage = () => { return (Image != null); };
            // IndexOf returns -1 for a control that is not in the stack. These indices describe
            // the order before any rebuild.
            var indexOfImageControl = ButtonContentLayoutControl.Children.IndexOf(ImageControl);
            var indexOfTextControl = ButtonContentLayoutControl.Children.IndexOf(TextControl);
            // Text counts only when non-empty, so null and an empty string both count as no text.
            if (!string.IsNullOrEmpty(Text)) { countShouldBe = 1; }
            if (Image != null) { countShouldBe += 1; }
            // Example: Text "OK" plus an image gives countShouldBe 2. If the stack holds only the
            // label, the count of 1 differs and the stack is rebuilt.
            if (countShouldBe != buttonContentControlCount) { willUpdateContentLayout = true; }
            else if (newImagePosition == ButtonContentStackLayout.ImagePosition.Top || newImagePosition == ButtonContentStackLayout.ImagePosition.Left)
            {
                // With matching counts under Top or Left, text at index 0 and image at index 1 is
                // the reverse of the wanted order, so the stack is rebuilt with the image first.
                if ((hasText()) && indexOfImageControl == 1 && indexOfTextControl == 0) { willUpdateContentLayout = true; }
                else if ((hasText()) && indexOfImageControl == 1  && indexOfTextControl == -1) { willUpdateContentLayout = true; }
            }
            else if (newImagePosition == ButtonContentStackLayout.ImagePosition.Right || newImagePosition == ButtonContentStackLayout.ImagePosition.Bottom)
            {
                // Under Right or Bottom, an image at index 0 ahead of text at index 1 is reversed
                // for this position, so the stack is rebuilt with the text first.
                if ((hasImage()) && indexOfTextControl == 1 && indexOfImageControl == 0 ){ willUpdateContentLayout = true; }
                else if ((hasImage()) && indexOfTextControl == 1 && indexOfImageControl == 0) { willUpdateContentLayout = true; }
            }
            else if (newImagePosition == ButtonContentStackLayout.ImagePosition.None) { willUpdateContentLayout = true; }
            // When nothing differs the existing children stay in place, so repeated calls with the
            // same inputs leave the stack untouched.
            if (willUpdateContentLayout)
            {
                // Clearing first means each branch below builds the complete child list from
                // nothing; with neither text nor image, the stack ends up empty.
                ButtonContentLayoutControl.Children.Clear();
                //Top or Left
                if (newImagePosition == ButtonContentStackLayout.ImagePosition.Top || newImagePosition == ButtonContentStackLayout.ImagePosition.Left)
                {
                    //Image available
                    if (hasImage()) { ButtonContentLayoutControl.Children.Add(ImageControl); }
                    // Top and Left share this image-then-text order; the orientation set in
                    // UpdateLayoutFlags decides whether the image sits above the text or beside
                    // it.
                    if (hasText()) { ButtonContentLayoutControl.Children.Add(TextControl); }
                }
                else if (newImagePosition == ButtonContentStackLayout.ImagePosition.Bottom || 
                         newImagePosition == ButtonContentStackLayout.ImagePosition.Right)
                {
                    //Text available
                    if (hasText()) { ButtonContentLayoutControl.Children.Add(TextControl); }
                    // Text first and image second for Bottom and Right; orientation again comes
                    // from UpdateLayoutFlags.
                    if (hasImage()) { ButtonContentLayoutControl.Children.Add(ImageControl); }
                }
                else if (newImagePosition == ButtonContentStackLayout.ImagePosition.None)
                {
                    // None shows the text only; the image control is left out even if Image is
                    // set.
                    if (hasText()) { ButtonContentLayoutControl.Children.Add(TextControl); }
                }
            }  
        }
        
        /// <summary>
        /// Defaults for font size, image size and image spacing, each taken from four candidate
        /// values through ViewExtensions.ResolveSize. The BindableProperty.Create calls above read
        /// them while the class is initialized. DefaultImageSize serves as both the width and the
        /// height default, which matches the square image handlers.
        /// </summary>
        private static double DefaultFontSize => ViewExtensions.ResolveSize<double>(18d, 18d, 10d, 9.5);
        private static double DefaultImageSize => ViewExtensions.ResolveSize<double>(82d, 82d, 52d, 52d);
        private static double DefaultImageSpacing => ViewExtensions.ResolveSize<double>(7d, 7d, 3.5, 3.5);
        public ImageButton()
        {
            // Zero padding lets the proportional bounds in UpdateLayoutFlags measure against the
            // whole control.
            Padding = 0;
            // Center equals the property's default, so this assignment raises no change handler
            // and builds no children.
            ContentAlignment = ButtonContentStackLayout.ContentAlignment.Center;
        }
        /// <summary>
        /// Adds the four layers once the control has a parent. Later children are drawn above
        /// earlier ones: ButtonControl at the bottom, then the image and text stack, then the
        /// badge, and FacadButton on top. Any of them may already exist if a property handler
        /// reached its getter earlier; this is where they join the visual tree.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // OnParentSet also runs when the control is moved to another parent or detached. The
            // presence of FacadButton shows the children were already added and prevents a second
            // set of adds.
            if (Children.Contains(FacadButton))
                return;
            Children.Add(ButtonControl);
            Children.Add(ButtonContentLayoutControl);
            Children.Add(BadgeControl);
            Children.Add(FacadButton);
            // Runs the layout pass now, so the first bounds reflect property values set before
            // attachment, such as WillUseBadge and the badge location.
            UpdateLayoutFlags();
        }
        /// <summary>
        /// Recomputes the AbsoluteLayout bounds of every layer, plus the content stack's
        /// orientation, spacing and alignment, from the current property values. It reads only
        /// these properties and BadgeControl's size requests, so it can be called after any change
        /// and any number of times. The badge, image, text, alignment and position handlers all
        /// call it.
        /// </summary>
        private void UpdateLayoutFlags()
        {
            // Without a badge both buttons fill the control: centred at (0.5, 0.5) with size 1 by
            // 1, all proportional.
            if (!WillUseBadge)
            {
                SetLayoutBounds(ButtonControl, new Rectangle(0.5, 0.5, 1, 1));
                SetLayoutFlags(ButtonControl, AbsoluteLayoutFlags.All);
                SetLayoutBounds(FacadButton, new Rectangle(0.5, 0.5, 1, 1));
                SetLayoutFlags(FacadButton, AbsoluteLayoutFlags.All);
            }
            else
            {
                // With a badge the buttons shrink to 85 percent and stay centred, which leaves a
                // margin the badge can overlap. For a 100 by 100 control each button becomes 85 by
                // 85 with 7.5 free on each side.
                SetLayoutBounds(ButtonControl, new Rectangle(0.5, 0.5, 0.85, 0.85));
                SetLayoutFlags(ButtonControl, AbsoluteLayoutFlags.All);
                SetLayoutBounds(FacadButton, new Rectangle(0.5, 0.5, 0.85, 0.85));
                SetLayoutFlags(FacadButton, AbsoluteLayoutFlags.All);
            }
            // None is grouped with the vertical positions, so a text-only stack is vertical.
            if (ImagePosition == ButtonContentStackLayout.ImagePosition.Top || ImagePosition == ButtonContentStackLayout.ImagePosition.Bottom ||
                ImagePosition == ButtonContentStackLayout.ImagePosition.None)
            {
                ButtonContentLayoutControl.Orientation = StackOrientation.Vertical;
            }
            else if (ImagePosition == ButtonContentStackLayout.ImagePosition.Left || ImagePosition == ButtonContentStackLayout.ImagePosition.Right)
            {
                ButtonContentLayoutControl.Orientation = StackOrientation.Horizontal;
            }
            // Empty-content case, with no image and no text. Only the stack's bounds change here;
            // its alignment options keep whatever they last were.
            if (Image == null && String.IsNullOrEmpty(Text))
            {
                SetLayoutBounds(ButtonContentLayoutControl, new Rectangle(-200, -200, 1, 1));
                SetLayoutFlags(ButtonContentLayoutControl, AbsoluteLayoutFlags.All);
            }
            else
            {
                // Maps ContentAlignment onto the stack's options. Left and Right change only the
                // horizontal option, Top and Bottom only the vertical one, and Center, None or any
                // other value use CenterAndExpand for both.
                switch (ContentAlignment)
                {
                    case ButtonContentStackLayout.ContentAlignment.Center:
                        ButtonContentLayoutControl.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        ButtonContentLayoutControl.VerticalOptions = LayoutOptions.CenterAndExpand;
                        break;
                    case ButtonContentStackLayout.ContentAlignment.Left:
                        ButtonContentLayoutControl.HorizontalOptions = LayoutOptions.StartAndExpand;
                        ButtonContentLayoutControl.VerticalOptions = LayoutOptions.CenterAndExpand;
                        break;
                    case ButtonContentStackLayout.ContentAlignment.Top:
                        ButtonContentLayoutControl.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        ButtonContentLayoutControl.VerticalOptions = LayoutOptions.StartAndExpand;
                        break;
                    case ButtonContentStackLayout.ContentAlignment.Right:
                        ButtonContentLayoutControl.HorizontalOptions = LayoutOptions.EndAndExpand;
                        ButtonContentLayoutControl.VerticalOptions = LayoutOptions.CenterAndExpand;
                        break;
                    case ButtonContentStackLayout.ContentAlignment.Bottom:
                        ButtonContentLayoutControl.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        ButtonContentLayoutControl.VerticalOptions = LayoutOptions.EndAndExpand;
                        break;
                    default:
                        ButtonContentLayoutControl.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        ButtonContentLayoutControl.VerticalOptions = LayoutOptions.CenterAndExpand;
                        break;
                }
                // The content stack spans the whole control whatever WillUseBadge is, unlike the
                // two buttons.
                SetLayoutBounds(ButtonContentLayoutControl, new Rectangle(0.5, 0.5, 1, 1));
                SetLayoutFlags(ButtonContentLayoutControl, AbsoluteLayoutFlags.All);
            }
            // Spacing is refreshed here as well as in the ImageSpacing handler.
            ButtonContentLayoutControl.Spacing = ImageSpacing;
            // The badge uses a proportional position and an absolute size. With BadgeLocationX 1,
            // BadgeLocationY 0 and a 24 by 24 request in a control 100 wide, its left edge lands
            // at (100 - 24) × 1 = 76 and its top at 0.
            SetLayoutBounds(BadgeControl, new Rectangle(BadgeLocationX, BadgeLocationY, BadgeControl.WidthRequest, BadgeControl.HeightRequest));
            SetLayoutFlags(BadgeControl, AbsoluteLayoutFlags.PositionProportional);
        }
        /// <summary>
        /// Watches the inherited IsEnabled. When it is false the content stack and ButtonControl
        /// drop to half opacity, and they return to full when it is true again. The badge and
        /// FacadButton keep their own opacity.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsEnabled")
            {
                ButtonContentLayoutControl.Opacity = IsEnabled ? 1.0 : 0.5;
                ButtonControl.Opacity = IsEnabled ? 1.0 : 0.5;
            }       
        }

        /// <summary>
        /// Returns a new BoxView of the given color that fills and expands in both directions.
        /// </summary>
        protected BoxView GetBoxMarker(Color c)
        {
            var view = new BoxView();
            view.BackgroundColor = c;
            view.VerticalOptions = LayoutOptions.FillAndExpand;
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            return view;
        }

        /// <summary>
        /// Builds a two-part GradientBackground whose colors are all transparent, which gives
        /// FacadButton a gradient that paints nothing visible.
        /// </summary>
        private GradientBackground GetFacadBackground()
        {
            var gradient1 = Gradient.Create(Color.Transparent, Color.Transparent, Color.Transparent);
            var gradient2 = Gradient.Create(Color.Transparent, Color.Transparent, Color.Transparent);
            return GradientBackground.Create(gradient1, gradient2);
        }

        /// <summary>
        /// Transparent top layer that takes the same size, border width, corner radius and
        /// selection flag as ButtonControl. On Android it ignores input and only follows those
        /// bindings. On other platforms it owns the command and raises the public events, and on
        /// iOS it also forwards touch down and up to ButtonControl. Its text and image are empty,
        /// and its background and border are transparent.
        /// </summary>
        private ExtendedButton FacadButton
        {
            get
            {
                if(facadButton == null)
                {
                    facadButton = new ExtendedButton()
                    {
                        Text = string.Empty,
                        Image = null,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.Transparent,
                        BackgroundGradient = GetFacadBackground(),
                       

                        BorderWidth = 2,
                        CornerRadius = 3,
                        BorderColor = Color.Transparent,
                        BorderOpacity = 0
                    };
                    // On Android the facade ignores input, so touches go to the layers beneath it,
                    // where ButtonControl owns the command.
                    if(CrossDevice.Current.Info.Platform == DevicePlatform.Android)
                        facadButton.InputTransparent = true;
                    else
                    {
                        // Command and parameter are bound one-way from this control, so on
                        // platforms other than Android tapping the facade runs the command.
                        facadButton.SetBinding(Button.CommandProperty, new Binding(nameof(Command), BindingMode.OneWay, source: this));
                        facadButton.SetBinding(Button.CommandParameterProperty, new Binding(nameof(CommandParameter), BindingMode.OneWay, source: this));
                        // Clicked and LongPressed are re-raised through this control's events,
                        // with this control as sender.
                        facadButton.Clicked += OnButtonClicked;
                        facadButton.LongPressed += OnLongPressed;
                        // On iOS a press is first sent to ButtonControl as ControlEvent.TouchDown
                        // and then Pressed is raised; a release sends TouchUp before Released. On
                        // other platforms except Android only the public event is raised.
                        facadButton.Pressed += (s, e) => { if(CrossDevice.Current.Info.Platform == DevicePlatform.iOS) OnFacadButtonPressed(s, e); OnPressed(s, e);};
                        facadButton.Released += (s, e) => { if(CrossDevice.Current.Info.Platform == DevicePlatform.iOS) OnFacadButtonReleased(s, e); OnReleased(s, e);};
                    }
                    // These bindings run on every platform and keep the facade the same size and
                    // shape as the visible button.
                    facadButton.SetBinding(ExtendedButton.IsActivelySelectedProperty, new Binding(nameof(IsActivelySelected), BindingMode.OneWay, source: this));
                    facadButton.SetBinding(WidthRequestProperty, new Binding(nameof(WidthRequest), BindingMode.OneWay, source: this));
                    facadButton.SetBinding(HeightRequestProperty, new Binding(nameof(HeightRequest), BindingMode.OneWay, source: this));
                    facadButton.SetBinding(Button.BorderWidthProperty, new Binding(nameof(BorderWidth), BindingMode.OneWay, source: this));
                    facadButton.SetBinding(Button.CornerRadiusProperty, new Binding(nameof(CornerRadius), BindingMode.OneWay, source: this));
                }
                return facadButton;
            }
        }

        /// <summary>
        /// The visible button at the bottom of the stack. Its appearance follows this control
        /// through one-way bindings for the selection flag and colors, size requests, border width,
        /// opacity, color, corner radius, gradient and BackgroundColor.
        /// </summary>
        private ExtendedButton ButtonControl
        {   
            get 
            {
                if(buttonControl == null) {
                    buttonControl = new ExtendedButton()
                    {
                        Text = string.Empty,
                        Image = null,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        CornerRadius = 3,
                        BorderColor = Color.FromHex("#0062CC")
                    };
                    // On Android the visible button binds the command and raises the public events
                    // itself, because the facade above it ignores input there.
                    if(CrossDevice.Current.Info.Platform == DevicePlatform.Android)
                    {
                        buttonControl.SetBinding(Button.CommandProperty, new Binding(nameof(Command), BindingMode.OneWay, source: this));
                        buttonControl.SetBinding(Button.CommandParameterProperty, new Binding(nameof(CommandParameter), BindingMode.OneWay, source: this));
                        buttonControl.Clicked += OnButtonClicked;
                        buttonControl.LongPressed += OnLongPressed;
                        buttonControl.Pressed += OnPressed;
                        buttonControl.Released += OnReleased;
                    }
                    // These bindings hold on every platform; only the command and event wiring
                    // above depends on Android.
                    buttonControl.SetBinding(ExtendedButton.IsActivelySelectedProperty, new Binding(nameof(IsActivelySelected), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(ExtendedButton.IsActivelySelectedColorProperty, new Binding(nameof(IsActivelySelectedColor), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(ExtendedButton.IsNotActivelySelectedColorProperty, new Binding(nameof(IsNotActivelySelectedColor), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(WidthRequestProperty, new Binding(nameof(WidthRequest), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(HeightRequestProperty, new Binding(nameof(HeightRequest), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(Button.BorderWidthProperty, new Binding(nameof(BorderWidth), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(ExtendedButton.BorderOpacityProperty, new Binding(nameof(BorderOpacity), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(Button.BorderColorProperty, new Binding(nameof(BorderColor), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(Button.CornerRadiusProperty, new Binding(nameof(CornerRadius), BindingMode.OneWay, source: this));
                    buttonControl.SetBinding(ExtendedButton.BackgroundGradientProperty, new Binding(nameof(BackgroundGradient), BindingMode.OneWay, source: this));
                    // Binding BackgroundColor makes the colors chosen in OnIsActivePropertyChanged
                    // show on the inner button too.
                    buttonControl.SetBinding(BackgroundColorProperty, new Binding(nameof(BackgroundColor), BindingMode.OneWay, source: this));
                }   
                return buttonControl;    
            }
        }

        /// <summary>
        /// Label for Text, created through ViewExtensions.GetExtendedLabel and then bound to this
        /// control's text properties.
        /// </summary>
        private ExtendedLabel TextControl
        {
            get 
            {
                if(textControl == null)
                {

                    // Named sizes handed to GetExtendedLabel. The FontSize binding below then sets
                    // the label's size from this control's FontSize.
                    PlatformSizeFactor<NamedSize> pSize = new PlatformSizeFactor<NamedSize>(NamedSize.Medium,
                        NamedSize.Medium, NamedSize.Small, NamedSize.Small);

                    textControl = ViewExtensions.GetExtendedLabel(null, Color.Gray, FontAttributes.None, pSize);
                    textControl.PassThroughTouch = true;
                    textControl.VerticalOptions = LayoutOptions.Center;
                    textControl.SetBinding(Label.TextProperty, new Binding(nameof(Text), BindingMode.OneWay, source: this));
                    textControl.SetBinding(Label.FontAttributesProperty, new Binding(nameof(FontAttributes), BindingMode.OneWay, source: this));
                    textControl.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), BindingMode.OneWay, source: this));
                    textControl.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), BindingMode.OneWay, source: this));
                    textControl.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(HorizontalTextAlignment), BindingMode.OneWay, source: this));
                    textControl.SetBinding(Label.VerticalTextAlignmentProperty, new Binding(nameof(VerticalTextAlignment), BindingMode.OneWay, source: this));
                    textControl.SetBinding(Label.LineBreakModeProperty, new Binding(nameof(LineBreakMode), BindingMode.OneWay, source: this));
                    // On iOS only, presses and releases on the label are forwarded to
                    // ButtonControl as touch down and touch up, the same as on the facade.
                    if(CrossDevice.Current.Info.Platform == DevicePlatform.iOS)
                    {
                        textControl.Released += OnFacadButtonReleased;
                        textControl.Pressed += OnFacadButtonPressed;
                    }
                    // LongPressed is wired on every platform, so a long press on the label raises
                    // this control's LongPressed.
                    textControl.LongPressed += OnLongPressed;
                }
                return textControl;
            }
        }
        /// <summary>
        /// Image view for Image. Its first size requests come from ImageWidthRequest and
        /// ImageHeightRequest at creation, and bindings keep them current. Touch forwarding mirrors
        /// TextControl: iOS presses and releases go to ButtonControl, and long presses on any
        /// platform raise LongPressed.
        /// </summary>
        private ExtendedImage ImageControl
        {
            get
            {
                if(imageControl == null)
                {
                    imageControl = new ExtendedImage()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = ImageWidthRequest,
                        HeightRequest = ImageHeightRequest,
                        PassThroughTouch = true
                    };
                    // The Image handler also writes Source directly; both paths set the same
                    // value.
                    imageControl.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), BindingMode.OneWay, source: this));
                    imageControl.SetBinding(WidthRequestProperty, new Binding(nameof(ImageWidthRequest), BindingMode.OneWay, source: this));
                    imageControl.SetBinding(HeightRequestProperty, new Binding(nameof(ImageHeightRequest), BindingMode.OneWay, source: this));
                    if(CrossDevice.Current.Info.Platform == DevicePlatform.iOS)
                    {
                        imageControl.Released += OnFacadButtonReleased;
                        imageControl.Pressed += OnFacadButtonPressed;
                    }
                    imageControl.LongPressed += OnLongPressed;
                }
                return imageControl;
            }
        }
        /// <summary>
        /// Stack that holds ImageControl and TextControl. On creation it reads ImagePosition and
        /// Image once to choose its orientation and first children; after that,
        /// UpdateButtonContentLayout and UpdateLayoutFlags change them.
        /// </summary>
        private ButtonContentStackLayout ButtonContentLayoutControl
        {
            get 
            {
                if(buttonContentStackLayout == null)
                {
                    // At creation only Top and Bottom give a vertical stack. Every other position,
                    // None included, starts horizontal until UpdateLayoutFlags sets the
                    // orientation.
                    System.Func<StackOrientation> getOrientation = () => { return (ImagePosition == ButtonContentStackLayout.ImagePosition.Top || ImagePosition == ButtonContentStackLayout.ImagePosition.Bottom) ? StackOrientation.Vertical : StackOrientation.Horizontal; };
                    buttonContentStackLayout = new ButtonContentStackLayout()
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = ImageSpacing,
                        Orientation = getOrientation()
                    };
                    // First children by case: Top always adds image then text, whether or not
                    // Image is set, and Left does the same only when there is an image. Bottom
                    // always adds text then image, and Right only when there is an image. None
                    // without an image adds only the text. Left or Right without an image, and
                    // None with one, start empty.
                    if(ImagePosition == ButtonContentStackLayout.ImagePosition.Top || (ImagePosition == ButtonContentStackLayout.ImagePosition.Left && (Image != null)))
                    {
                        buttonContentStackLayout.Children.Add(ImageControl);
                        buttonContentStackLayout.Children.Add(TextControl);
                    }
                    else if(ImagePosition == ButtonContentStackLayout.ImagePosition.Bottom || (ImagePosition == ButtonContentStackLayout.ImagePosition.Right && (Image != null)))
                    {
                        buttonContentStackLayout.Children.Add(TextControl);
                        buttonContentStackLayout.Children.Add(ImageControl);
                    }
                    else if(ImagePosition == ButtonContentStackLayout.ImagePosition.None && (Image == null))
                    {
                        buttonContentStackLayout.Children.Add(TextControl);
                    }
                }
                return buttonContentStackLayout;
            }
        }
        /// <summary>
        /// Badge drawn above the content. The initializer gives its starting colors, border width
        /// and centred alignment, and bindings then make its shape, shadow, text, size, colors and
        /// font follow this control. Its size requests also set the badge bounds in
        /// UpdateLayoutFlags.
        /// </summary>
        private Badge BadgeControl 
        {
            get
            {
                if(badgeControl == null)
                {
                    badgeControl = new Badge()
                    {
                        BackgroundColor = Color.FromHex("#3381D6"),
                        BorderColor = Color.White,
                        BorderWidth = 1,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                    };
                    // These bindings keep the badge in step with the Badge* properties; several
                    // Badge* handlers above also write the same values directly.
                    badgeControl.SetBinding(Badge.HasDropShadowProperty, new Binding(nameof(BadgeHasDropShadow), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.BadgeShapeProperty, new Binding(nameof(BadgeShape), BindingMode.OneWay, source: this));
                    // IsVisible is bound to BadgeText through BadgeVisibleValueConverter, so the
                    // badge shows only while BadgeText is a non-empty string; empty or null text
                    // hides it.
                    badgeControl.SetBinding(Badge.IsVisibleProperty, new Binding(nameof(BadgeText), BindingMode.OneWay, new BadgeVisibleValueConverter(), source: this));
                    badgeControl.SetBinding(Badge.TextProperty, new Binding(nameof(BadgeText), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.WidthRequestProperty, new Binding(nameof(BadgeWidthRequest), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.HeightRequestProperty, new Binding(nameof(BadgeHeightRequest), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.TextColorProperty, new Binding(nameof(BadgeTextColor), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.BackgroundColorProperty, new Binding(nameof(BadgeBackgroundColor), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.BorderColorProperty, new Binding(nameof(BadgeBorderColor), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.FontSizeProperty, new Binding(nameof(BadgeFontSize), BindingMode.OneWay, source: this));
                    badgeControl.SetBinding(Badge.FontAttributesProperty, new Binding(nameof(BadgeFontAttributes), BindingMode.OneWay, source: this));
                    // A long press on the badge also raises this control's LongPressed.
                    badgeControl.LongPressed += OnLongPressed;
                }
                return badgeControl;
            }
        }
        /// <summary>
        /// Forwards a touch down to ButtonControl through OnSendControlEvent. It is wired only on
        /// iOS, from FacadButton, TextControl and ImageControl.
        /// </summary>
        private void OnFacadButtonPressed(object sender, EventArgs e)
        {
            ButtonControl.OnSendControlEvent(ControlEvent.TouchDown);
        }
        /// <summary>
        /// Counterpart of OnFacadButtonPressed: sends TouchUp from the same three sources.
        /// </summary>
        private void OnFacadButtonReleased(object sender, EventArgs e)
        {
            ButtonControl.OnSendControlEvent(ControlEvent.TouchUp);
        }
        /// <summary>
        /// The public events use explicit accessors over the private delegate fields, so
        /// subscribers attach to this control whichever inner control raises the event.
        /// </summary>
        public event EventHandler Released
        {
            add { releasedEventHandler += value; }
            remove { releasedEventHandler -= value; }
        }

        public event EventHandler Pressed
        {
            add { pressedEventHandler += value; }
            remove { pressedEventHandler -= value; }
        }

        public event EventHandler Clicked
        {
            add { clickedEventHandler += value; }
            remove { clickedEventHandler -= value; }
        }

        public event EventHandler LongPressed
        {
            add { longPressedEventHandler += value; }
            remove { longPressedEventHandler -= value; }
        }
        /// <summary>
        /// Each raiser ignores the inner sender and passes this control as sender along with the
        /// EventArgs it received. With no subscribers the null-conditional call does nothing.
        /// </summary>
        private void OnReleased(object sender, EventArgs e)
        {
           releasedEventHandler?.Invoke(this, e);
        }
        private void OnPressed(object sender, EventArgs e)
        {
            pressedEventHandler?.Invoke(this, e);
        }
        /// <summary>
        /// Reached from ButtonControl on Android and from FacadButton on other platforms.
        /// </summary>
        private void OnButtonClicked(object sender, EventArgs e)
        {
            clickedEventHandler?.Invoke(this, e);
        }
        /// <summary>
        /// The label, the image and the badge subscribe on every platform, as does the button that
        /// is active on that platform, so a long press on any of those layers raises this control's
        /// LongPressed.
        /// </summary>
        private void OnLongPressed(object sender, EventArgs e)
        {
            longPressedEventHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Stack layout that holds the image and text controls of the button
        /// </summary>
        public class ButtonContentStackLayout : StackLayout
        {
            /// <summary>
            /// Content placement values read by UpdateLayoutFlags; None falls to the default case
            /// there and centres the stack like Center.
            /// </summary>
            public enum ContentAlignment
            {
                None,
                Left,
                Top,
                Right,
                Bottom,
                Center
            }

            /// <summary>
            /// Where the image goes relative to the text: Top and Left put the image first, Right
            /// and Bottom put the text first, and None shows the text only.
            /// </summary>
            public enum ImagePosition
            {
                None,
                Left,
                Top,
                Right,
                Bottom
            }

            /// <summary>
            /// Delegate fields behind this stack's own events, using the same explicit-accessor
            /// pattern as ImageButton.
            /// </summary>
            private EventHandler longPressedEventHandler;
            private EventHandler pressedEventHandler;
            private EventHandler releasedEventHandler;

            /// <summary>
            /// A transparent background lets the button layer beneath show through around the image
            /// and text.
            /// </summary>
            public ButtonContentStackLayout()
            {
                BackgroundColor = Color.Transparent;
            }

            public event EventHandler Released
            {
                add { releasedEventHandler += value; }
                remove { releasedEventHandler -= value; }
            }

            public event EventHandler Pressed
            {
                add { pressedEventHandler += value; }
                remove { pressedEventHandler -= value; }
            }

            public event EventHandler LongPressed
            {
                add { longPressedEventHandler += value; }
                remove { longPressedEventHandler -= value; }
            }

            private void OnReleased(object sender, EventArgs e)
            {
                releasedEventHandler?.Invoke(this, e);
            }
            private void OnPressed(object sender, EventArgs e)
            {
                pressedEventHandler?.Invoke(this, e);
            }
            private void OnLongPressed(object sender, EventArgs e)
            {
                longPressedEventHandler?.Invoke(this, e);
            }

            /// <summary>
            /// Public virtual entry points that raise the stack's events, with this stack as sender
            /// and EventArgs.Empty as arguments.
            /// </summary>
            public virtual void OnLongPressed()
            {
                this.OnLongPressed(this, EventArgs.Empty);
            }

            public virtual void OnPressed()
            {
                this.OnPressed(this, EventArgs.Empty);
            }

            public virtual void OnReleased()
            {
                this.OnReleased(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Turns BadgeText into the badge's IsVisible value for the one-way binding in
        /// BadgeControl.
        /// </summary>
        class BadgeVisibleValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // A value that is not a string becomes null through the as cast and yields false,
                // as do null and an empty string; "3" yields true.
                return !string.IsNullOrEmpty((value as string));
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Converting back is not supported. The binding that uses this converter is
                // one-way, so it does not call this.
                throw new NotSupportedException();
            }
        }
    }
}
