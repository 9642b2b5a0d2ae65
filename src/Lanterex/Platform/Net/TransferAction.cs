namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Device file operation that a progress report describes. There is no zero value, so an unset
    /// value matches no member.
    /// </summary>
    public enum TransferAction
    {
        /// <summary>
        /// Uploading a file to device.
        /// </summary>
        Uploading = 1,

        /// <summary>
        /// Downloading file from device.
        /// </summary>
        Downloading = 2,

        /// <summary>
        /// Deleting a file from the device.
        /// </summary>
        Deleting = 3,

        /// <summary>
        /// Probing a device for its available files.
        /// </summary>
        Listing = 4
    }
}
