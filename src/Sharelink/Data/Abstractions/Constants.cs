/*
 * Holds two product-wide string constants: the product name and the default ELS name.
 */
namespace Sharelink.Data.Abstractions
{
	public static class Constants
	{
		public const string ProductName = "ShareLink Pro";

		public const string DefaultElsName = "LanterexSLProELS";
	}
}
