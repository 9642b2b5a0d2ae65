/*
 * A message that carries a connection-closed status and a free-text string, both plain settable
 * properties with no checks.
 */
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Infrastructure.Messages
{
    public class ConnectionClosedMessage : MessageBase
    {
        public ConnectionClosedIdentity ConnectStatus { get; set; }
        public string DisconnectedByModeratorInfo { get; set; }
    }
}
