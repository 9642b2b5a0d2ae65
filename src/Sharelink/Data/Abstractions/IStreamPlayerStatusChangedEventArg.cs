/*
 * Event data for a player status change: a message, a file name, a numeric status and the stream
 * id.
 */
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Data.Abstractions
{
    public interface IStreamPlayerStatusChangedEventArg
    {
        string Message { get; }

        string FileName { get; }

        long Status { get; }

        int StreamId { get; }
    }
}
