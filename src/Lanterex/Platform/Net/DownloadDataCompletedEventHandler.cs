/*
 * Generic completion callback whose args carry a typed Result beside cancellation and error state.
 */
namespace Lanterex.Platform.Net
{
    public delegate void DownloadDataCompletedEventHandler<T>(object sender, IDownloadDataCompletedEventArgs<T> e);
}
