namespace Sharelink.Plugin.Abstractions.Media
{
    /// <summary>
    /// Where and how a photo taken with the camera is stored. CompressionQuality runs from 0 to 100.
    /// </summary>
    public class StoreCameraMediaOptions
    {
        public string Name { get; set; }

        public string Directory { get; set; }

        public bool SaveToAlbum { get; set; }

        public PhotoSize PhotoSize { get; set; }

        public CameraDevice DefaultCamera { get; set; }

        public int CompressionQuality { get; set; }

        public bool AllowCropping { get; set; }
    }
}
