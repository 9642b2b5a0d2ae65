using System;
using Xamarin.Forms;
using DevicePlatform = Lanterex.Platform.Abstractions.Platform;

namespace Lanterex.Platform
{
    /// <summary>
    /// What the app runs on: the platform the Forms host reports and the model the device-info
    /// plugin reads. Both are read on each call, so they follow the host once it has started.
    /// </summary>
    public static class CrossDeviceInfo
    {
        private static readonly Lazy<HostDeviceInfo> implementation = new Lazy<HostDeviceInfo>(() => new HostDeviceInfo());

        public static HostDeviceInfo Current => implementation.Value;

        public class HostDeviceInfo
        {
            /// <summary>
            /// Device.RuntimePlatform mapped to the platform layer's names; a host it does not
            /// name (GTK, Tizen) is Unknown.
            /// </summary>
            public DevicePlatform Platform
            {
                get
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS: return DevicePlatform.iOS;
                        case Device.Android: return DevicePlatform.Android;
                        case Device.UWP: return DevicePlatform.UWP;
                        case Device.macOS: return DevicePlatform.MacOS;
                        case Device.WPF: return DevicePlatform.WindowsClassic;
                        default: return DevicePlatform.Unknown;
                    }
                }
            }

            public string Model => global::Plugin.DeviceInfo.CrossDeviceInfo.Current.Model;
        }
    }
}
