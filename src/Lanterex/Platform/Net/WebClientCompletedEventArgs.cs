using System;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Completion of one of the web client's event-based operations. Result is the downloaded or
    /// returned bytes, or the returned text for string uploads; it is null after an error or a
    /// cancel.
    /// </summary>
    public class WebClientCompletedEventArgs : EventArgs, IDownloadDataCompletedEventArgs<byte[]>, IUploadDataCompletedEventArgs, IUploadStringCompletedEventArgs
    {
        private readonly object result;

        public WebClientCompletedEventArgs(object result, Exception error, bool cancelled, object userState)
        {
            this.result = result;
            Error = error;
            Cancelled = cancelled;
            UserState = userState;
        }

        public bool Cancelled { get; }

        public Exception Error { get; }

        public object UserState { get; }

        byte[] IDownloadDataCompletedEventArgs<byte[]>.Result => result as byte[];

        byte[] IUploadDataCompletedEventArgs.Result => result as byte[];

        string IUploadStringCompletedEventArgs.Result => result as string;
    }
}
