/*
 * Event argument types for asynchronous work: completion (error, cancellation, caller state),
 * upload completion with a typed result, progress, upload byte counts, and credentials.
 * UploadFileCompletedEventArgs<T> derives from AsyncCompletedEventArgs and guards Result through
 * RaiseExceptionIfNecessary. Reading Result on a failed or cancelled upload therefore throws
 * instead of returning a value. The progress types only carry what their constructors receive;
 * nothing here computes a percentage.
 */
using System;


using Sharelink.Data.Abstractions.Websocket;
namespace Sharelink.Toolkit.Wrapper.WebSocket
{
    public class AsyncCompletedEventArgs : EventArgs, IAsyncCompletedEventArgs
    {
        private readonly Exception error;
        private readonly bool cancelled;
        private readonly object userState;

        /// <summary>
        /// This form leaves Error null and Cancelled false, so RaiseExceptionIfNecessary never
        /// throws for it.
        /// </summary>
        public AsyncCompletedEventArgs() : base()
        {
        }

        public AsyncCompletedEventArgs(Exception error, bool cancelled, object userState)
        {
            this.error = error;
            this.cancelled = cancelled;
            this.userState = userState;
        }

        public bool Cancelled
        {
            get
            {
                return cancelled;
            }
        }

        public Exception Error
        {
            get
            {
                return error;
            }
        }

        public object UserState
        {
            get
            {
                return userState;
            }
        }


        /// <summary>
        /// Error takes precedence: it is wrapped in TargetInvocationException with the original as
        /// InnerException, even when Cancelled is also true. Cancellation alone throws an
        /// InvalidOperationException with no message.
        /// </summary>
        protected void RaiseExceptionIfNecessary()
        {

            if (Error != null)
            {
                throw new System.Reflection.TargetInvocationException(Error);
            }

            if (Cancelled)
            {
                throw new InvalidOperationException();
            }
        }
    }

    public class UploadFileCompletedEventArgs<T> : AsyncCompletedEventArgs, IUploadFileCompletedEventArgs<T>, Lanterex.Platform.Net.IUploadFileCompletedEventArgs<T>
    {
        private T m_Result;
        public UploadFileCompletedEventArgs(T result, Exception exception, bool cancelled, object userToken)
            : base(exception, cancelled, userToken)
        {
            m_Result = result;
        }

        public T Result
        {
            get
            {
                // Callers should check Error and Cancelled before reading Result, because in those
                // cases the getter throws instead of returning m_Result.
                RaiseExceptionIfNecessary();
                return m_Result;
            }
        }
    }

    public class ProgressChangedEventArgs : EventArgs, IProgressChangedEventArgs
    {
        private readonly int progressPercentage;
        private readonly object userState;

        public ProgressChangedEventArgs(int progressPercentage, object userState)
        {
            this.progressPercentage = progressPercentage;
            this.userState = userState;
        }

        public int ProgressPercentage
        {
            get
            {
                return progressPercentage;
            }
        }

        public object UserState
        {
            get
            {
                return userState;
            }
        }
    }

    public class UploadProgressChangedEventArgs : ProgressChangedEventArgs, IUploadProgressChangedEventArgs
    {
        private long m_BytesReceived;
        private long m_TotalBytesToReceive;
        private long m_BytesSent;
        private long m_TotalBytesToSend;
        /// <summary>
        /// The byte counts arrive sent first, then received, which is the reverse of the property
        /// order below. The percentage is taken as given and is not derived from these counts.
        /// </summary>
        public UploadProgressChangedEventArgs(int progressPercentage, object userToken, long bytesSent, long totalBytesToSend, long bytesReceived, long totalBytesToReceive)
            : base(progressPercentage, userToken)
        {
            m_BytesReceived = bytesReceived;
            m_TotalBytesToReceive = totalBytesToReceive;
            m_BytesSent = bytesSent;
            m_TotalBytesToSend = totalBytesToSend;
        }

        public long BytesReceived
        {
            get { return m_BytesReceived; }
        }

        public long TotalBytesToReceive
        {
            get { return m_TotalBytesToReceive; }
        }

        public long BytesSent
        {
            get { return m_BytesSent; }
        }

        public long TotalBytesToSend
        {
            get { return m_TotalBytesToSend; }
        }
    }

    public class CredentialEventArgs : EventArgs, ICredentialEventArg
    {
        public CredentialEventArgs()
        { }

        /// <summary>
        /// Every member has a public setter, so a handler can fill in or change the values after
        /// the args are raised.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public string AccessCode { get; set; }

        public Data.Abstractions.Enums.ConnectStatus ConnectStatus { get; set; }
    }
}
