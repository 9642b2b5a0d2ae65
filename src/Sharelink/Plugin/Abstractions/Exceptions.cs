using System;

namespace Sharelink.Plugin.Abstractions
{
    /// <summary>
    /// Errors the plugin entry points raise when no platform implementation is present.
    /// </summary>
    internal static class Exceptions
    {
        public static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}
