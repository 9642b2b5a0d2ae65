/*
 * Delegate type for upload-completed events that carry typed event arguments.
 */
namespace Sharelink.Data.Abstractions.Websocket
{
    public delegate void UploadFileCompletedEventHandler<T>(object sender, IUploadFileCompletedEventArgs<T> e);
}
