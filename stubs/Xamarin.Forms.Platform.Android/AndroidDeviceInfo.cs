// Stand-in for Xamarin.Forms.Platform.Android: the Device.Info that Forms.Init installs, taken
// from the stand-in display (Resources.DisplayMetrics).
using Xamarin.Forms.Internals;
using AContext = Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        readonly global::Android.Util.DisplayMetrics metrics;

        public AndroidDeviceInfo(AContext context)
        {
            metrics = context.Resources.DisplayMetrics;
            // The orientation is set once here, with a square screen counting as portrait;
            // Xamarin.Forms updates it as the device rotates.
            CurrentOrientation = metrics.HeightPixels >= metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize
        {
            get { return new Size(metrics.WidthPixels, metrics.HeightPixels); }
        }

        public override Size ScaledScreenSize
        {
            get { return new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density); }
        }

        public override double ScalingFactor
        {
            get { return metrics.Density; }
        }
    }
}
