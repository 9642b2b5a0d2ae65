/*
 * Static helpers that build basic and OAuth2 credential strings by passing the user name and
 * password on to the Data.Abstractions Credentials class; the private constructor blocks
 * instances.
 */
namespace Sharelink.Toolkit.Wrapper.Helpers
{
    public sealed class Credentials
    {
        private Credentials()
        {
        }
        public static string Basic(string userName, string password)
        {
            return Data.Abstractions.Credentials.Basic(userName, password);
        }
        public static string OAuth2(string userName, string password)
        {
            return Data.Abstractions.Credentials.OAuth2(userName, password);
        }
    }
}
