namespace Lanterex.Platform.Net
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Opens and closes server auth tokens, with sync and async forms for string and Uri addresses.
    /// A token that is opened is expected to be closed again.
    /// </summary>
    public interface IWebClientToken : IDisposable
    {
        /// <summary>
        /// Gets some user/pswd to use as the auth token.
        /// </summary>
        /// <returns>Token from the remote address.</returns>
        Task<string> OpenAuthTokenAsync(string address);

        /// <summary>
        /// Uri form of the string overload, with the same token result.
        /// </summary>
        Task<string> OpenAuthTokenAsync(Uri address);

        /// <summary>
        /// Blocking form. Avoid it on a UI thread.
        /// </summary>
        string OpenAuthToken(string address);

        /// <summary>
        /// Blocking form that takes a Uri.
        /// </summary>
        string OpenAuthToken(Uri address);

        /// <summary>
        /// Returns the server's reply to closing the token.
        /// </summary>
        string CloseAuthToken(string address);

        /// <summary>
        /// Blocking close that takes a Uri.
        /// </summary>
        string CloseAuthToken(Uri address);

        /// <summary>
        /// Closes the token as an async operation.
        /// </summary>
        Task<string> CloseAuthTokenTaskAsync(string address);

        /// <summary>
        /// Awaitable close that takes a Uri.
        /// </summary>
        Task<string> CloseAuthTokenTaskAsync(Uri address);
    }
}
