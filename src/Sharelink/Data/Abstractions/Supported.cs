/*
 * Lists the device part numbers and media file extensions the app accepts, and checks a part
 * number against the known families. Part numbers are matched by family prefix, while All returns
 * only the "-01" numbers. Media.All is built once from the image list followed by the video list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sharelink.Data.Abstractions
{
    public static class Supported
    {
        public static class PartNumbers
        {
            private const string PREFIX_1100 = "60-1943";
            private const string PREFIX_1000 = "60-1679";
            private const string PREFIX_500 = "60-1877";

            /// <summary>
            /// Each full part number is its family prefix plus "-01", e.g. "60-1943-01".
            /// </summary>
            public const string ShareLinkPro_1100 = PREFIX_1100 + "-01";
            public const string ShareLinkPro_1000 = PREFIX_1000 + "-01";
            public const string ShareLinkPro_500 = PREFIX_500 + "-01";

            private static IList<string> Items = new List<string>{ShareLinkPro_1100, ShareLinkPro_1000, ShareLinkPro_500};

            public static IEnumerable<string> All
            {
                get { return Items.AsEnumerable(); }
            }

            /// <summary>
            /// Only the family prefix is checked, so "60-1943-02" passes just as "60-1943-01" does;
            /// null or empty returns false before any comparison.
            /// </summary>
            public static bool IsValid(string partNumber)
            {
                if (string.IsNullOrEmpty(partNumber))
                {
                    return false;
                }

                var is_SLP1100 = partNumber.StartsWith(PREFIX_1100);

                var is_SLP1000 = partNumber.StartsWith(PREFIX_1000);

                var is_SLP500 = partNumber.StartsWith(PREFIX_500);

                if (is_SLP1100)
                {
                    return true;
                }

                if (is_SLP1000)
                {
                    return true;
                }

                if (is_SLP500)
                {
                    return true;
                }
                return false;
            } 
        }

        public static class Media
        {
            private static List<string> AllItems;

            /// <summary>
            /// Runs once before Media's members are first used, copying 7 image and 9 video
            /// extensions into one 16-entry list.
            /// </summary>
            static Media()
            {
                AllItems = new List<string>();
                AllItems.AddRange(Supported.Media.Images.All);
                AllItems.AddRange(Supported.Media.Videos.All);
            }

            public static IEnumerable<string> All
            {
                get { return AllItems.AsEnumerable(); }
            }

            public static class Images
            {
                public const string Name = "Images";

                /// <summary>
                /// Extensions are lower case with a leading dot; any case folding is left to the
                /// caller.
                /// </summary>
                private static IList<string> Items = new List<string>{".bmp", ".jpg", ".jpeg", ".tif", ".tiff", ".png", ".gif"};
                public static IEnumerable<string> All
                {
                    get { return Items.AsEnumerable(); }
                }
            }

            public static class Videos
            {
                public const string Name = "Videos";

                private static IList<string> Items = new List<string> {".mp4", ".ts", ".m2t", ".m2ts", ".mov", ".264", ".m4v", ".flv", ".sdp"};
                public static IEnumerable<string> All
                {
                    get { return Items.AsEnumerable(); }
                }
            }
        }
    }
}
