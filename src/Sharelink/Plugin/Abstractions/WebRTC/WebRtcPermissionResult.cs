namespace Sharelink.Plugin.Abstractions.WebRTC
{
    /// <summary>
    /// The user's answer to the screen-capture request. Cancled keeps the code's spelling.
    /// </summary>
    public enum WebRtcPermissionResult
    {
        None,
        Cancled,
        FirstUser,
        Denied
    }
}
