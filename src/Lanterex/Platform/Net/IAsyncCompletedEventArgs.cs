/*
 * Completion state shared by the upload and download result args: a cancelled flag, an error and
 * the caller's user state.
 */
namespace Lanterex.Platform.Net
{
    using System;

    public interface IAsyncCompletedEventArgs
    {
        bool Cancelled { get; }

        Exception Error { get; }

        object UserState { get; }
    }
}
