/*
 * Declares an empty message type derived from MessageBase; it carries no data.
 */
using Lanterex.Platform.Messaging;

namespace Sharelink.Infrastructure.Messages
{
	public class AppTerminatedMessage : MessageBase { }
}
