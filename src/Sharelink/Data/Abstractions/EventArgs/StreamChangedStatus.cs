/*
 * Lists the kinds of stream change, including coordinate changes and mute state changes.
 */
namespace Sharelink.Data.Abstractions.EventArgs
{
    public enum StreamChangedStatus
    {
        Init,
        Add,
        Remove,
        CoordinateChanged,
        Muted,
        UnMuted
    }
}
