namespace Sharelink.Plugin.Abstractions.WebRTC
{
    /// <summary>
    /// What a WebRTC share sends. APPLICATION shares one application's window, the one the window
    /// handle given with it names.
    /// </summary>
    public enum StreamType
    {
        APPLICATION
    }
}
