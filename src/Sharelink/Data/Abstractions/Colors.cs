/*
 * Holds the app's color palette as compile-time string constants. Hex maps each color to a
 * hexadecimal string. Names gives string keys whose text equals the member's own identifier,
 * through nameof. Both are const fields, so their values are copied into calling assemblies at
 * compile time, and changing one needs those callers rebuilt.
 */
namespace Sharelink.Data.Abstractions
{
    public static class Colors
    {
        /// <summary>
        /// Hexidecimal color values.
        /// </summary>
        public static class Hex
        {
            /// <summary>
            /// Values mix six-digit and eight-digit forms, so any code that parses them has to
            /// accept both lengths.
            /// </summary>
            public const string Primary = "#0062CC";
            public const string PrimaryInactive = "#400062CC";
            public const string PrimaryDark = "#003166";
            public const string PrimaryDarkNavigationHeader = "#004A99";
            public const string PrimaryText = "#FF547FAF";
            public const string LightPrimary = "#418DDB";
            public const string LightPrimaryText = "#FF88A5C6";
            public const string PrimaryDarkTranslucent = "#E00062CC";
            public const string Accent = "#0075D3";

            /// <summary>
            /// NormalButtonEndColor equals Primary, and BadgeBackgroundColor below equals
            /// NormalButtonStartColor. They are separate constants, so editing one leaves the other
            /// unchanged.
            /// </summary>
            public const string NormalButtonStartColor = "#3381D6";
            public const string NormalButtonEndColor = "#0062CC";

            /// <summary>
            /// PressedButtonStartColor has the same value as ButtonBorder, but they are kept as
            /// separate constants.
            /// </summary>
            public const string PressedButtonStartColor = "#0058B8";
            public const string PressedButtonEndColor = "#80418DDB";

            public const string ButtonBorder = "#0058B8";

            public const string Red = "FF0000";
            public const string Orange = "#FF8F01";
            public const string White = "#FFFFFF";
            public const string Gray98 = "#FAFAFB";
            public const string GrayBlack = "#27292A";
            public const string NavigationText = "#FFFFFF";
            public const string LabelSectionText = "#6D6D72";

            public const string ListSeparator = "#C4C8CB";
            public const string TabsSeparator = "#EBF1FA";

            public const string KeyCodeLine = "000000";
            public const string PopupPageBackgroud = "#C0343C41";
            public const string MediaTabsBackgroundColor = "#FF1F282E";
            public const string HighlightBoxBorder = "#60FFFF00";
            public const string BadgeBackgroundColor = "#3381D6";
            public const string HyperlinkColor = "#0053AD";
            public const string Button2ndBackgroundColorSelected = "#99C0EB";

            /// <summary>
            /// Android and iOS each define a member named Divider, with different values, so a
            /// caller selects the value by naming the platform class; Names.Divider has no such
            /// split.
            /// </summary>
            public static class Android
            {
                public const string Divider = "#ECECEC";
            }

            public static class iOS
            {
                public const string Divider = "#C8C7CC";
            }
        }

        /// <summary>
        /// Friendly color names.
        /// </summary>
        public static class Names
        {
            /// <summary>
            /// Each value comes from nameof, so it equals the identifier text, e.g. Names.Primary
            /// is "Primary". Renaming a member also changes its string. Names and Hex do not line
            /// up one to one: Green and LightGray exist only here, and Gray98 and HyperlinkColor
            /// exist only in Hex.
            /// </summary>
            public const string Primary = nameof(Primary);
            public const string PrimaryDark = nameof(PrimaryDark);
            public const string PrimaryDarkNavigationHeader = nameof(PrimaryDarkNavigationHeader);
            public const string PrimaryText = nameof(PrimaryText);
            public const string LightPrimary = nameof(LightPrimary);
            public const string LightPrimaryText = nameof(LightPrimaryText);
            public const string PrimaryDarkTranslucent = nameof(PrimaryDarkTranslucent);
            public const string Accent = nameof(Accent);

            public const string NormalButtonStartColor = nameof(NormalButtonStartColor);
            public const string NormalButtonEndColor = nameof(NormalButtonEndColor);

            public const string PressedButtonStartColor = nameof(PressedButtonStartColor);
            public const string PressedButtonEndColor = nameof(PressedButtonEndColor);

            public const string ButtonBorder = nameof(ButtonBorder);
            public const string Button2ndText = nameof(Button2ndText);

            public const string Red = nameof(Red);
            public const string Green = nameof(Green);
            public const string LightGray = nameof(LightGray);
            public const string Orange = nameof(Orange);
            public const string White = nameof(White);
            public const string NavigationText = nameof(NavigationText);
            public const string LabelSectionText = nameof(LabelSectionText);

            public const string ListSeparator = nameof(ListSeparator);
            public const string TabsSeparator = nameof(TabsSeparator);
            public const string Divider = nameof(Divider);

            public const string PopupPageBackgroud = nameof(PopupPageBackgroud);
            public const string MediaTabsBackgroundColor = nameof(MediaTabsBackgroundColor);
            public const string HighlightBoxBorder = nameof(HighlightBoxBorder);
            public const string BadgeBackgroundColor = nameof(BadgeBackgroundColor);
        }
    }
}
