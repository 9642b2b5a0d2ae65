/*
 * Lower-case account names for participant and moderator, held as string constants.
 */
namespace Sharelink.Data.Abstractions
{
	public static class UserAccount
	{
		public const string participant = "participant";
		public const string moderator = "moderator";
	}
}
