/*
 * Upload progress with sent and received byte counts and their totals, as long values.
 */
namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IUploadProgressChangedEventArgs: IProgressChangedEventArgs
  {
    long BytesReceived { get; }
    long BytesSent { get; }
    long TotalBytesToReceive { get; }
    long TotalBytesToSend { get; }
  }
}
