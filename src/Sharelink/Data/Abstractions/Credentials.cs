/*
 * Builds HTTP authorization values from a user name and password joined as "name:password",
 * encoded as ISO-8859-1 bytes and then as Base64.
 */
using System;
using System.Text;

namespace Sharelink.Data.Abstractions
{
    /// <summary>
    ///     Supports different authentication types.
    /// </summary>
    public static class Credentials
    {
        private static Encoding ISO_8859_1
        {
            get { return Encoding.GetEncoding("ISO-8859-1"); }
        }

        public static string Basic(string userName, string password)
        {
            // For example, "a" and "b" give "Basic YTpi".
            return "Basic " + Encoded(userName, password);
        }

        private static string Encoded(string userName, string password)
        {
            var result = userName + ":" + password;
            return Convert.ToBase64String(ISO_8859_1.GetBytes(result));
        }

        public static string OAuth2(string userName, string password)
        {
            // Returns the same Base64 pair as Basic, without the "Basic " prefix.
            return Encoded(userName, password) ?? "";
        }
    }
}
