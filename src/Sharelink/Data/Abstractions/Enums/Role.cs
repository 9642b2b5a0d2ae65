/*
 * Lists user roles, with None as the zero default before Admin.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum Role
	{
		None,
		Admin,
		Participant,
		Moderator,
		Attendee,
		Presenter,
		Basic,
		MobileMirroring,
		Tablet
	};
}
