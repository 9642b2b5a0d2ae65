/*
 * Completion fields for async operations: cancelled flag, exception and user state.
 */
using System;

namespace Sharelink.Data.Abstractions.WebClient
{
  public interface IAsyncCompletedEventArgs
  {
    bool Cancelled { get; }
    Exception Error { get; }
    object UserState { get; }
  }
}
