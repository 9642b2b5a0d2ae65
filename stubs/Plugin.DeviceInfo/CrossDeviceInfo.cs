// Stand-in for Xam.Plugin.DeviceInfo (Plugin.DeviceInfo.CrossDeviceInfo): the one instance that
// describes the machine the app runs on.
using System;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        private static readonly Lazy<DeviceInfoImplementation> implementation = new Lazy<DeviceInfoImplementation>(() => new DeviceInfoImplementation());

        public static DeviceInfoImplementation Current => implementation.Value;
    }
}
