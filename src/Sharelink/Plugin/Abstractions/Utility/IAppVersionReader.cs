using Lanterex.Platform.Abstractions.Utility;

namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// The app's name for the platform's version reader.
    /// </summary>
    public interface IAppVersionReader : IVersionReader
    {
    }
}
