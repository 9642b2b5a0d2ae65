// The app's Android resource ids, as the Android build tools generate them (and as Xamarin
// projects check them in). One class serves the Android head and the platform plugins.
// Made by aapt from Resources/ with the file names lowercased, as Xamarin.Android hands them
// to aapt; the names keep their case here. Only the ids the code uses are listed.
namespace Sharelink
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int LOI = 0x7f020001;
            public const int ROL = 0x7f020003;
            public const int icon = 0x7f020000;
            public const int plugin_lc_smallicon = 0x7f020002;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
