/*
 * Event data for a reported error: the exception, the connection status at that moment, and, if
 * given, the message event that led to it.
 */
using System;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Toolkit.Wrapper
{
    public class ErrorEventArgs : EventArgs, IErrorEventArgs
    {
        public Exception Exception { get; private set; }
        public ConnectStatus ConnectStatus { get; private set; }
        public IMessageEventArgs MessageArgs { get; private set; }

        /// <summary>
        /// Wraps the text in a plain Exception and passes everything on to the other constructor;
        /// originalArgs defaults to null, which leaves MessageArgs null.
        /// </summary>
        public ErrorEventArgs(string message, ConnectStatus status, IMessageEventArgs originalArgs = default) : this(new Exception(message), status, originalArgs)
        {

        }

        public ErrorEventArgs(Exception exception, ConnectStatus status, IMessageEventArgs originalArgs = default)
        {
            Exception = exception;
            ConnectStatus = status;
            MessageArgs = originalArgs;
        }
    }
}
