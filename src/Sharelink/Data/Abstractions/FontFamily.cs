/*
 * Font family names as string constants, one for each of four OpenSans weights or styles.
 */
namespace Sharelink.Data.Abstractions
{
	public static class FontFamily
	{
		public const string OpenSansRegular = "OpenSans-Regular";
		public const string OpenSansSemiBold = "OpenSans-SemiBold";
		public const string OpenSansItalic = "OpenSans-Italic";
		public const string OpenSansBold = "OpenSans-Bold";
	}
}
