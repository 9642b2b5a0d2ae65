/*
 * Delegate for stream change events whose args carry a stream id and an action.
 */
namespace Sharelink.Data.Abstractions
{
    public delegate void StreamChangedEventHandler(object sender, IStreamChangedEventArg e);
}
