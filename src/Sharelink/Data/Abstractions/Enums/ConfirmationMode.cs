/*
 * Lists confirmation modes, with None as the zero default.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum ConfirmationMode
	{
		None = 0,
		Fixed,
		Random,
		ELSPin
	}
}
