/*
 * Adds a typed download Result to the shared completion state of cancelled, error and user state.
 */
namespace Lanterex.Platform.Net
{
    public interface IDownloadDataCompletedEventArgs<T> : IAsyncCompletedEventArgs
    {
        T Result { get; }
    }
}
