/*
 * Lists media button layouts, with None as the zero default.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum MediaButtonLayoutType
	{
		None,
		Media,
		Stop,
		Hdmi,
		DisconnectEveryone
	}
}
