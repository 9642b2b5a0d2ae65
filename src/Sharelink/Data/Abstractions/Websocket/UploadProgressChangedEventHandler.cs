/*
 * Delegate type for upload progress events, passing the sender and progress arguments.
 */
namespace Sharelink.Data.Abstractions.Websocket
{
    public delegate void UploadProgressChangedEventHandler(object sender, IUploadProgressChangedEventArgs e);
}
