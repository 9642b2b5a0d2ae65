/*
 * Direction tag for a message: none, received or sent.
 */
namespace Sharelink.Data.Abstractions.Websocket
{
    public enum MessageDirection
    {
        None,
        DataReceived,
        DataSent
    }
}
