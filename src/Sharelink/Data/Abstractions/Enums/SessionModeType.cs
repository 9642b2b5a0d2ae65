/*
 * Lists session modes under lower-case names, with none as the zero default.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum SessionModeType
	{
		none = 0,
		fixed_mode,
		random_mode
	}
}
