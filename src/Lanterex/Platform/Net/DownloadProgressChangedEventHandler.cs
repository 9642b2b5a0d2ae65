/*
 * Callback signature for download progress notifications, receiving an
 * IDownloadProgressChangedEventArgs payload.
 */
namespace Lanterex.Platform.Net
{
    public delegate void DownloadProgressChangedEventHandler(object sender, IDownloadProgressChangedEventArgs e);
}
