namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// The platform the app runs on.
    /// </summary>
    public enum RealTargetPlatform
    {
        Android
    }
}
