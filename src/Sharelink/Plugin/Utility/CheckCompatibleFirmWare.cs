/*
 * Reports firmware as compatible when both the app's version and the firmware version parse, and
 * the app's major number is at least the firmware's.
 */
using System;

namespace Sharelink.Plugin.Utility
{
    public class CheckCompatibleFirmWare
    {
        public static bool IsCompatible(string firmWareVersion)
        {
            bool isCompatible = false;

            if (string.IsNullOrWhiteSpace(firmWareVersion))
            {
                return isCompatible;
            }

            Version appVersion;
            Version deviceVersion;
            // Example: app 2.3.1 with firmware 2.9 gives true, and with 3.0 gives false. A bare
            // "2" fails Version.TryParse and gives false.
            if (Version.TryParse(Lanterex.Platform.Utility.CrossUtility.Current.Version.CurrentVersion, out appVersion) &&
                Version.TryParse(firmWareVersion, out deviceVersion) &&
                appVersion.Major >= deviceVersion.Major)
            {
                isCompatible = true;
            }

            return isCompatible;
        }
    }
}
