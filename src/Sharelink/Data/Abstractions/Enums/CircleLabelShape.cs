/*
 * Lists label shapes, starting with Circle at the default value 0.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum CircleLabelShape
	{
		Circle,
		Squircle,
		Lower
	}
}
