/*
 * Extends Label with the same Pressed, Released and LongPressed events and PassThroughTouch flag
 * as ExtendedImage, plus a constructor that sets FontAttributes. Each event keeps its handlers in
 * a private delegate field. A public virtual method raises it with this label as sender and
 * EventArgs.Empty, and the call does nothing when no handler is attached.
 */
using System;
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    public class ExtendedLabel : Label
    {
        EventHandler longPressedEventHandler;
        EventHandler pressedEventHandler;
        EventHandler releasedEventHandler;

        public ExtendedLabel()
        {
        }

        /// <summary>
        /// Lets callers create a bold or italic label in one step; the value is applied after the
        /// base constructor has set the default.
        /// </summary>
        public ExtendedLabel(FontAttributes attribuutes)
        {
            FontAttributes = attribuutes;
        }
        
        public bool PassThroughTouch
        {
            get => (bool) GetValue(PassThroughTouchProperty);
            set => SetValue(PassThroughTouchProperty, value);
        }

        /// <summary>
        /// Defaults to false and is only stored by this class.
        /// </summary>
        public static readonly BindableProperty PassThroughTouchProperty = BindableProperty.Create(
            nameof(PassThroughTouch), 
            typeof(bool), 
            typeof(ExtendedLabel),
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

        public virtual void OnLongPressed()
        {
            OnLongPressed(this, EventArgs.Empty);
        }

        public virtual void OnPressed()
        {
            OnPressed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises Released; an override that does not call the base method suppresses the event.
        /// </summary>
        public virtual void OnReleased()
        {
            OnReleased(this, EventArgs.Empty);
        }
    }
}
