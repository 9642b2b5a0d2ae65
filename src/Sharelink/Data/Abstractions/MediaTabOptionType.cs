/*
 * Media tab options. None is 0, Share is 1, and the rest follow in order.
 */
namespace Sharelink.Data.Abstractions
{
	public enum MediaTabOptionType
	{
		None = 0,
		Share = 1,
		View,
		Device,
		Manage
	}
}
