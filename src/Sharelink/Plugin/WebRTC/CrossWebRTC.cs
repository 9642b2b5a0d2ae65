/*
 * Supplies a factory that returns a new WebRtcImplementation as an IWebrtcClient. It also has a
 * helper that builds a NotImplementedException telling callers to reference the platform-specific
 * package.
 */
using System;
using Sharelink.Plugin.Abstractions.WebRTC;

namespace Sharelink.Plugin.WebRTC 
{
    public class CrossWebRTC
    {
        public static IWebrtcClient CreateInstance()
        {
            return new WebRtcImplementation();
        }
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}
