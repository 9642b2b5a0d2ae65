namespace Sharelink.Plugin.Abstractions.Media
{
    /// <summary>
    /// How a picked photo or video is returned. CompressionQuality runs from 0 to 100.
    /// </summary>
    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }
    }
}
