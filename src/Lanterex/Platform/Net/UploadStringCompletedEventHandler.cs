/*
 * Callback type of IWebClient.UploadStringCompleted, raised when a string upload finishes.
 */
namespace Lanterex.Platform.Net
{
    public delegate void UploadStringCompletedEventHandler(object sender, IUploadStringCompletedEventArgs e);
}
