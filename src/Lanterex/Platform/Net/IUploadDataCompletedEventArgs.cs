/*
 * Completion args for data uploads, with a byte-array Result beside the shared completion state.
 */
namespace Lanterex.Platform.Net
{
    public interface IUploadDataCompletedEventArgs : IAsyncCompletedEventArgs
    {
        byte[] Result { get; }
    }
}
