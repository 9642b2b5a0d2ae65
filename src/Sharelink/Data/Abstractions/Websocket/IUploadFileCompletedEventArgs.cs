/*
 * Upload completion carrying a typed Result on top of the websocket completion fields.
 */
namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IUploadFileCompletedEventArgs<T>: IAsyncCompletedEventArgs
  {
    T Result { get; }
  }

}
