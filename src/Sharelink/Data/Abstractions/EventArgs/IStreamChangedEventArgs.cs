/*
 * Event data that pairs a session stream with the kind of change it went through.
 */
using Sharelink.Infrastructure.Model;

namespace Sharelink.Data.Abstractions.EventArgs
{
    public interface IStreamChangedEventArgs
    {
        ISessionStream Stream { get; }

        StreamChangedStatus Status { get; }
    }
}
