/*
 * Extends Image with Pressed, Released and LongPressed events and a bindable PassThroughTouch
 * flag. Each event keeps its handlers in a private delegate field. A public virtual method raises
 * it with this image as sender and EventArgs.Empty, and does nothing when no handler is attached.
 * PassThroughTouch is only stored by this class.
 */
using System;
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    public class ExtendedImage : Image
    {
        EventHandler longPressedEventHandler;
        EventHandler pressedEventHandler;
        EventHandler releasedEventHandler;

        public ExtendedImage()
        {
        }

        /// <summary>
        /// Defaults to false; nothing in this class reads it.
        /// </summary>
        public bool PassThroughTouch
        {
            get => (bool) GetValue(PassThroughTouchProperty);
            set => SetValue(PassThroughTouchProperty, value);
        }

        public static readonly BindableProperty PassThroughTouchProperty = BindableProperty.Create(
            nameof(PassThroughTouch),
            typeof(bool),
            typeof(ExtendedImage),
            default(bool),
            BindingMode.OneWay
        );
        
        public event EventHandler Released
        {
            add => releasedEventHandler += value;
            remove => releasedEventHandler -= value;
        }
        
        public event EventHandler Pressed
        {
            add => pressedEventHandler += value;
            remove => pressedEventHandler -= value;
        }
        
        public event EventHandler LongPressed
        {
            add => longPressedEventHandler += value;
            remove => longPressedEventHandler -= value;
        }
        
        void OnReleased(object sender, EventArgs e)
        {
            releasedEventHandler?.Invoke(this, e);
        }

        void OnPressed(object sender, EventArgs e)
        {
            pressedEventHandler?.Invoke(this, e);
        }

        void OnLongPressed(object sender, EventArgs e)
        {
            longPressedEventHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Virtual, so a subclass can override it; an override that skips the base call stops
        /// LongPressed from being raised.
        /// </summary>
        public virtual void OnLongPressed()
        {
            OnLongPressed(this, EventArgs.Empty);
        }

        public virtual void OnPressed()
        {
            OnPressed(this, EventArgs.Empty);
        }

        public virtual void OnReleased()
        {
            OnReleased(this, EventArgs.Empty);
        }
    }
}
