/*
 * Minimal progress report: a percentage plus the caller's user state object.
 */
namespace Lanterex.Platform.Net
{
    public interface IProgressChangedEventArgs
    {
        int ProgressPercentage { get; }

        object UserState { get; }
    }
}
