namespace Sharelink.Plugin.Abstractions.Media
{
    /// <summary>
    /// Size a picked or taken photo is scaled to.
    /// </summary>
    public enum PhotoSize
    {
        Large
    }
}
