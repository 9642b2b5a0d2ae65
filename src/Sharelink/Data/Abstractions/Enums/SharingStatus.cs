/*
 * Lists the states of a sharing attempt, from None and Starting through Prohibited.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum SharingStatus
	{
		None = 0,
		Starting,
		Started,
		Stopping,
		Stopped,
		Timeout,
		Failed,
		Cancelled,
		Prohibited
	}
}
