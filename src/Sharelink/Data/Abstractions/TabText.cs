/*
 * Upper-case labels for the device-list filter tabs and the connected-session tabs, held in static
 * strings that can be reassigned at runtime.
 */
namespace Sharelink.Data.Abstractions
{
   public static class TabText
    {
        public static string All = "ALL";
        public static string Favorites = "FAVORITES";

        public static string ManuallyAdded = "MANUALLY ADDED";

        public static string SHARE_CONTENT = "SHARE";
        public static string DISCONNECT = "END";
        public static string VIEW_PRESENTATION = "VIEW";
        public static string MANAGE_SESSION = "MANAGE";
    }
}
