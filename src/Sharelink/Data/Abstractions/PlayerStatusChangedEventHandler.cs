/*
 * Delegate for player status events, whose args carry the stream id, file name, status and
 * message.
 */
namespace Sharelink.Data.Abstractions
{
    public delegate void PlayerStatusChangedEventHandler(object sender, IStreamPlayerStatusChangedEventArg e);
}
