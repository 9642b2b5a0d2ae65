/*
 * Websocket progress fields, declared apart from the WebClient counterpart: percentage and state.
 */
namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IProgressChangedEventArgs
  {
    int ProgressPercentage { get; }
    object UserState { get; }
  }
}
