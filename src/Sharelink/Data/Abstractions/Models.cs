/*
 * Holds display strings for groups of iOS device models, and the image file name used by menu
 * rows.
 */
namespace Sharelink.Data.Abstractions
{
	public static class Models
	{
		public static class iOS
		{
			public const string iPhoneX = "iPhone X/Xs/Xsm/Xr";
			public const string iPhone5sOrSE = "iPhone 5s or SE";
			public const string iPhone8or7or6sOr6 = "iPhone 8/7/6s/6";
			public const string iPhone8or7or6sOr6or6Plus = "iPhone 8/7/6s/6 Plus";
		}

		/// <summary>
		/// Image file names of menu rows.
		/// </summary>
		public static class ImageSources
		{
			/// <summary>
			/// Forward is a file name, so renaming that image asset means this constant must change
			/// too.
			/// </summary>
			public const string Forward = "icn_menu_caret_1F282E.png";
		}
	}
}
