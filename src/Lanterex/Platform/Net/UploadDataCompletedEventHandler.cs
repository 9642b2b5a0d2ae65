/*
 * Callback type of IWebClient.UploadDataCompleted, raised when a data upload finishes.
 */
namespace Lanterex.Platform.Net
{
    public delegate void UploadDataCompletedEventHandler(object sender, IUploadDataCompletedEventArgs e);
}
