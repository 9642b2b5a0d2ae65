// Stand-in for Xam.Plugin.DeviceInfo (Plugin.DeviceInfo.DeviceInfoImplementation): the model and
// name of the machine, read from the operating system.
using System;
using System.Runtime.InteropServices;

namespace Plugin.DeviceInfo
{
    public class DeviceInfoImplementation
    {
        public string Model => RuntimeInformation.OSDescription;

        public string DeviceName => Environment.MachineName;
    }
}
