/*
 * Generic callback for the completion of a file upload, with a Result of type T.
 */
namespace Lanterex.Platform.Net
{
    public delegate void UploadFileCompletedEventHandler<T>(object sender, IUploadFileCompletedEventArgs<T> e);
}
