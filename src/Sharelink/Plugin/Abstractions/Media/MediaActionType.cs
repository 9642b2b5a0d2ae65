namespace Sharelink.Plugin.Abstractions.Media
{
    /// <summary>
    /// How the media being shown was obtained.
    /// </summary>
    public enum MediaActionType
    {
        Photos,
        TakePicture,
        ImageSharing
    }
}
