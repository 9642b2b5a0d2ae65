/*
 * Progress report fields: an integer percentage and an opaque user state object.
 */
namespace Sharelink.Data.Abstractions.WebClient
{
  public interface IProgressChangedEventArgs
  {
    int ProgressPercentage { get; }
    object UserState { get; }
  }
}
