/*
 * Extends Button with custom events, a gradient background, a border opacity setting and a
 * background color that follows a selected flag. The events keep their handlers in private
 * delegate fields behind explicit add and remove accessors, and the public OnSendControlEvent and
 * OnLongPressed methods raise them. Changing BorderOpacity rewrites the alpha of a border color:
 * BorderColor itself when no gradient is set, otherwise the gradient's default border color. The
 * result therefore depends on whether BackgroundGradient was set first. IsActivelySelected swaps
 * BackgroundColor between two configurable colors.
 */
using System;
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    public class ExtendedButton : Button
    {
        EventHandler longPressedEventHandler;
        EventHandler<ControlEvent> sendControlEvent;
        
        public ExtendedButton()
        {
        }

        public event EventHandler<ControlEvent> SendControlEvent
        {
            add => sendControlEvent += value;
            remove => sendControlEvent -= value;
        }
        
        public event EventHandler LongPressed
        {
            add => longPressedEventHandler += value;
            remove => longPressedEventHandler -= value;
        }
        
        /// <summary>
        /// Raises SendControlEvent with this button as sender and does nothing when no handler is
        /// attached.
        /// </summary>
        public void OnSendControlEvent(ControlEvent ctl)
        {
            sendControlEvent?.Invoke(this, ctl);
        }
        
        void OnLongPressed(object sender, EventArgs e)
        {
            longPressedEventHandler?.Invoke(this, e);
        }
        
        public GradientBackground BackgroundGradient
        {
            get { return (GradientBackground)GetValue(BackgroundGradientProperty); }
            set { SetValue(BackgroundGradientProperty, value); }
        }

        public static readonly BindableProperty BackgroundGradientProperty = BindableProperty.Create
        (
            nameof(BackgroundGradient),
            typeof(GradientBackground),
            typeof(ExtendedButton),
            default(GradientBackground),
            BindingMode.TwoWay
        );

        public double BorderOpacity
        {
            get { return (double)GetValue(BorderOpacityProperty); }
            set { SetValue(BorderOpacityProperty, value); }
        }

        public static readonly BindableProperty BorderOpacityProperty = BindableProperty.Create
        (
            nameof(BorderOpacity),
            typeof(double),
            typeof(ExtendedButton),
            1.0,
            BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                ExtendedButton button = bindable as ExtendedButton;
                if (newValue == null || button == null)
                    return;

                // The double is reduced to a single byte that becomes the alpha channel.
                var opacity = ((double)newValue).ToByte();

                if (opacity >= 0 && opacity <= 255)
                {
                    // Formats the byte as two uppercase hex digits, so 128 becomes "80".
                    var hexCode = opacity.ToString("X2");
                    
                    string newHEx;
                    
                    if (button.BackgroundGradient == null)
                    {
                        // ToHex yields #AARRGGBB, so removing the two characters after '#' and
                        // inserting the new pair changes only the alpha: #FF112233 with 128
                        // becomes #80112233.
                        newHEx = button.BorderColor.ToHex().Remove(1, 2).Insert(1, hexCode);
                        button.BorderColor = Color.FromHex(newHEx);
                        // Returning here keeps the gradient branch below from running when there
                        // is no gradient.
                        return;
                    }
                    
                    var start = button.BackgroundGradient.Default.StartColor;
                    var end = button.BackgroundGradient.Default.EndColor;
                    var borderColor = button.BackgroundGradient.Default.BorderColor;
                    var defaultHex = borderColor.ToHex().Remove(1,2).Insert(1, hexCode);

                    // The pressed state is carried over unchanged; only the default state's border
                    // color is rebuilt.
                    var pressed = button.BackgroundGradient.Pressed;

                    var grad = GradientBackground.Create(Gradient.Create(start, end, Color.FromHex(defaultHex)), pressed);

                    // Replaces the whole gradient object with the rebuilt one instead of editing
                    // the old one.
                    button.BackgroundGradient = grad;

                }
            }

        );

        public bool IsActivelySelected
        {
            get { return (bool)GetValue(IsActivelySelectedProperty); }
            set { SetValue(IsActivelySelectedProperty, value); }
        }

        public static readonly BindableProperty IsActivelySelectedProperty = BindableProperty.Create
        (
            nameof(IsActivelySelected),
            typeof(bool),
            typeof(ExtendedButton),
            false,
            BindingMode.TwoWay, null,
            OnIsActivelySelectedPropertyChanged
        );

        /// <summary>
        /// Copies the matching color into BackgroundColor each time IsActivelySelected changes. The
        /// default false value raises no change, so BackgroundColor is left alone until the first
        /// toggle. Later edits to the two color properties are not applied until the next toggle
        /// either.
        /// </summary>
        static void OnIsActivelySelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ExtendedButton button = bindable as ExtendedButton;
            if (newValue == null || button == null)
                return;
            if (!(bool) newValue)
            {
                button.BackgroundColor = button.IsNotActivelySelectedColor;
                return;
            }
            button.BackgroundColor = button.IsActivelySelectedColor;
        }

        public static readonly BindableProperty IsActivelySelectedColorProperty = BindableProperty.Create
        (
            nameof(IsActivelySelectedColor),
            typeof(Color),
            typeof(ExtendedButton),
            Color.FromHex("#80418DDB"),
            BindingMode.OneWay
        );

        public Color IsActivelySelectedColor
        {
            get => (Color) GetValue(IsActivelySelectedColorProperty);
            set => SetValue(IsActivelySelectedColorProperty, value);
        }

        public static readonly BindableProperty IsNotActivelySelectedColorProperty = BindableProperty.Create
        (
            nameof(IsNotActivelySelectedColor),
            typeof(Color),
            typeof(ExtendedButton),
            Color.Transparent,
            BindingMode.OneWay
        );

        public Color IsNotActivelySelectedColor
        {
            get => (Color) GetValue(IsNotActivelySelectedColorProperty);
            set => SetValue(IsNotActivelySelectedColorProperty, value);
        }
        
        /// <summary>
        /// Public entry point that raises LongPressed with EventArgs.Empty; it is virtual, so
        /// subclasses can add behavior around it.
        /// </summary>
        public virtual void OnLongPressed()
        {
            OnLongPressed(this, EventArgs.Empty);
        }
    }
}
