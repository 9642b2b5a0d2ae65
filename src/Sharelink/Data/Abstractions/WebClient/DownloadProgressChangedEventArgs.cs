/*
 * Download progress: a handler delegate and args that add received and total byte counts, as long
 * values, to percentage progress.
 */
namespace Sharelink.Data.Abstractions.WebClient
{
  public delegate void DownloadProgressChangedEventHandler(object sender, IDownloadProgressChangedEventArgs e);
  public interface IDownloadProgressChangedEventArgs: IProgressChangedEventArgs
  {
    long BytesReceived { get; }
    long TotalBytesToReceive { get; }
  }
}
