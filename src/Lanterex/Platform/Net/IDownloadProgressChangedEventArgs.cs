/*
 * Download progress in bytes: received so far and total expected.
 */
namespace Lanterex.Platform.Net
{
    public interface IDownloadProgressChangedEventArgs : IProgressChangedEventArgs
    {
        long BytesReceived { get; }
        long TotalBytesToReceive { get; }
    }
}
