/*
 * Completion args for string uploads; Result holds the returned string.
 */
namespace Lanterex.Platform.Net
{
    public interface IUploadStringCompletedEventArgs : IAsyncCompletedEventArgs
    {
        string Result { get; }
    }
}
