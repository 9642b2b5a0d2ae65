/*
 * Callback type of IWebClient.UploadProgressChanged, reporting bytes sent against the total.
 */
namespace Lanterex.Platform.Net
{
    public delegate void UploadProgressChangedEventHandler(object sender, IUploadProgressChangedEventArgs e);
}
