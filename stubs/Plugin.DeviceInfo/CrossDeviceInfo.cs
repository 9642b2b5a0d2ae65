// Stand-in for Plugin.DeviceInfo: CrossDeviceInfo.Current.DeviceName, the name of this machine.
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        static readonly IDeviceInfo current = new DeviceInfoImplementation();

        public static IDeviceInfo Current
        {
            get { return current; }
        }

        sealed class DeviceInfoImplementation : IDeviceInfo
        {
            public string DeviceName
            {
                get { return Environment.MachineName; }
            }
        }
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string DeviceName { get; }
    }
}
