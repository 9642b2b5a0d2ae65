/*
 * Typed download completion: a generic handler delegate and event args that add a Result to the
 * completion fields.
 */
namespace Sharelink.Data.Abstractions.WebClient
{
  public delegate void DownloadDataCompletedEventHandler<T>(object sender, IDownloadDataCompletedEventArgs<T> e);
  public interface IDownloadDataCompletedEventArgs<T>: IAsyncCompletedEventArgs
  {
    T Result { get; }
  }
}
