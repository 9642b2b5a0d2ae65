using Sharelink.Infrastructure.Model;

namespace Sharelink.Data.Abstractions.EventArgs
{
    /// <summary>
    /// A session stream and the change that happened to it; the stream is null for Init.
    /// </summary>
    public class StreamChangedEventArgs : System.EventArgs, IStreamChangedEventArgs
    {
        public StreamChangedEventArgs(ISessionStream stream, StreamChangedStatus status)
        {
            Stream = stream;
            Status = status;
        }

        public ISessionStream Stream { get; }

        public StreamChangedStatus Status { get; }
    }
}
