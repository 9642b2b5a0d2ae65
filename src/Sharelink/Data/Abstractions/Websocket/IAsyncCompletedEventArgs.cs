/*
 * Same completion fields as the WebClient version, declared separately in the websocket namespace.
 */
using System;

namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IAsyncCompletedEventArgs
  {
    bool Cancelled { get; }
    Exception Error { get; }
    object UserState { get; }
  }
}
