namespace Sharelink.Plugin.Abstractions.Media
{
    /// <summary>
    /// Camera a photo is taken with.
    /// </summary>
    public enum CameraDevice
    {
        Rear
    }
}
