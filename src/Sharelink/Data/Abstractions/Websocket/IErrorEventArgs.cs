/*
 * Error report: the exception, a connect status and the message event args involved.
 */
using System;
using Sharelink.Data.Abstractions.Enums;
namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IErrorEventArgs
  {
    Exception Exception { get; }
    ConnectStatus ConnectStatus { get; }
    IMessageEventArgs MessageArgs { get; }
  }
}
