using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    /// <summary>
    /// Holds one value of T per device class; which field applies to the running device is decided
    /// by the caller, since this struct only stores the four values.
    /// </summary>
    public struct PlatformSizeFactor<T>
    {
        public T iPad;
        public T Tablet;
        public T iPhoneOrPod;
        public T DroidPhone;

        /// <summary>
        /// Every device class gets the same value, e.g. new PlatformSizeFactor&lt;double&gt;(1.5)
        /// sets all four fields to 1.5.
        /// </summary>
        public PlatformSizeFactor(T equal)
        {
            iPad = equal;
            Tablet = equal;
            iPhoneOrPod = equal;
            DroidPhone = equal;
        }

        /// <summary>
        /// Arguments are taken in field order: iPad, Tablet, iPhoneOrPod, DroidPhone.
        /// </summary>
        public PlatformSizeFactor(T ipad, T tablet, T iphoneOriPod, T droidPhone)
        {
            iPad = ipad;
            Tablet = tablet;
            iPhoneOrPod = iphoneOriPod;
            DroidPhone = droidPhone;
        }
    }

    public enum BadgePosition
    {
        /// <summary>
        /// Top Left position
        /// </summary>
        TopLeft,
        /// <summary>
        /// Top Right position
        /// </summary>
        TopRight,
        /// <summary>
        /// Mid Left position
        /// </summary>
        MiddleLeft,
        /// <summary>
        /// Mid Right position
        /// </summary>
        MiddleRight,
        /// <summary>
        /// Bottom Left position
        /// </summary>
        BottomLeft,
        /// <summary>
        /// Bottom Right position
        /// </summary>
        BottomRight
    }

    public enum BadgeShape
    {
        /// <summary>
        /// Circle badge
        /// </summary>
        Circle,
        /// <summary>
        /// Squircle badge
        /// </summary>
        Squircle
    }

    public enum ButtonLayoutType
    {
        None,
        Badge
    }

    public enum ControlEvent
    {
        TouchDown,
        TouchUp
    }
}
