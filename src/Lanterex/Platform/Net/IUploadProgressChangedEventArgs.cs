/*
 * Upload progress that adds bytes sent and total bytes to send to the general transfer progress
 * fields.
 */
namespace Lanterex.Platform.Net
{
    public interface IUploadProgressChangedEventArgs : ITransferProgressEventArgs, IProgressChangedEventArgs
    {
        long BytesSent { get; }

        long TotalBytesToSend { get; }
    }
}
