/*
 * Completion args for file uploads, with a Result of caller-chosen type T.
 */
namespace Lanterex.Platform.Net
{
    public interface IUploadFileCompletedEventArgs<T> : IAsyncCompletedEventArgs
    {
        T Result { get; }
    }
}
