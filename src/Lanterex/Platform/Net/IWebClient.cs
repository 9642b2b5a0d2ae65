namespace Lanterex.Platform.Net
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using System.Threading;

    using Lanterex.Platform.Abstractions;

    /// <summary>
    /// Platform HTTP client modelled on System.Net.WebClient, with session tokens, chunked form
    /// uploads, headers and timeouts added. It raises events for the void ...Async methods and
    /// returns results from the Task-returning ones. One instance runs one operation at a time, so
    /// check IsBusy before starting another. Dispose it when finished, which raises Disposed.
    /// </summary>
    public interface IWebClient : IDisposable
    {
        /// <summary>
        /// Awaitable download. Results come back through the task and not through
        /// DownloadDataCompleted.
        /// </summary>
        Task<byte[]> DownloadDataTaskAsync(string address);

        Task<byte[]> DownloadDataTaskAsync(Uri address);

        /// <summary>
        /// Event-based download. The result arrives through DownloadDataCompleted, and progress
        /// through DownloadProgressChanged.
        /// </summary>
        void DownloadDataAsync(Uri address);

        /// <summary>
        /// Asynchronously downloads the requested resource as a byte array. This method does not block the calling thread. You can cancel the operation calling CancelAsync method.
        /// </summary>
        /// <param name="address">The URI from which to download data.</param>
        /// <param name="userToken">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="address" /> is null</exception>
        /// <exception cref="T:System.Net.WebException">The URI formed by combining <see cref="P:System.Net.WebClient.BaseAddress" /> and <paramref name="address" /> is invalid.  -or- There was no response from the server hosting the resource. </exception>
        void DownloadDataAsync(Uri address, object userToken);

        /// <summary>
        /// Downloads the requested resource as a <see cref="T:System.Byte" /> array.
        /// </summary>
        /// <param name="address">The URI from which to download data.</param>
        /// <returns>A <see cref="T:System.Byte" /> array containing the downloaded resource.</returns>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="address" /> is null</exception>
        /// <exception cref="T:System.Net.WebException">The URI formed by combining <see cref="P:System.Net.WebClient.BaseAddress" /> and <paramref name="address" /> is invalid.  -or- There was no response from the server hosting the resource. </exception>
        byte[] DownloadData(string address);

        /// <summary>
        /// Raised for downloads started with DownloadDataAsync. e.Result holds the bytes when no
        /// error occurred.
        /// </summary>
        event DownloadDataCompletedEventHandler<byte[]> DownloadDataCompleted;

        event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// Raised by the UploadStringAsync overloads.
        /// </summary>
        event UploadStringCompletedEventHandler UploadStringCompleted;

        /// <summary>
        /// Raised while form data or chunks are being sent.
        /// </summary>
        event UploadProgressChangedEventHandler UploadProgressChanged;

        /// <summary>
        /// Raised when a data upload finishes.
        /// </summary>
        event UploadDataCompletedEventHandler UploadDataCompleted;

        /// <summary>
        /// Lets holders drop their references once the client is gone.
        /// </summary>
        event EventHandler Disposed;

        /// <summary>
        /// Stops a form upload started with UploadFormDataAsync or UploadFormDataAsChunksAsync.
        /// </summary>
        void CancelUploadFormDataAsync();

        /// <summary>
        /// Uploads the specified string to the specified resource, using the POST method.
        /// </summary>
        /// <param name="address">The URI of the resource to receive the string. For HTTP resources, this URI must identify a resource that can accept a request sent with the POST method, such as a script or ASP page.</param>
        /// <param name="data">The string to be uploaded.</param>
        /// <returns>A  <see cref="T:System.String" /> containing the response sent by the server.</returns>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="address" /> is null  -or- The <paramref name="data" /> is null.</exception>
        /// <exception cref="T:System.Net.WebException">The URI formed by combining <see cref="P:System.Net.WebClient.BaseAddress" /> and <paramref name="address" /> is invalid.  -or- There was no response from the server hosting the resource.  -or- An error occurred while opening the stream.</exception>
        /// <exception cref="T:System.Net.ProtocolViolationException">There is no default request method for the protocol used with <paramref name="address" />, such as when there is no current HTTP request.</exception>
        string UploadString(string address, string data);

        /// <summary>
        /// Uploads the specified string to the specified resource, using the POST method.
        /// </summary>
        /// <param name="address">The URI of the resource to receive the string. For HTTP resources, this URI must identify a resource that can accept a request sent with the POST method, such as a script or ASP page.</param>
        /// <param name="data">The string to be uploaded.</param>
        /// <returns>A  <see cref="T:System.String" /> containing the response sent by the server.</returns>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="address" /> is null  -or- The <paramref name="data" /> is null.</exception>
        /// <exception cref="T:System.Net.WebException">The URI formed by combining <see cref="P:System.Net.WebClient.BaseAddress" /> and <paramref name="address" /> is invalid.  -or- There was no response from the server hosting the resource.  -or- An error occurred while opening the stream.</exception>
        /// <exception cref="T:System.Net.ProtocolViolationException">There is no default request method for the protocol used with <paramref name="address" />, such as when there is no current HTTP request.</exception>
        string UploadString(Uri address, string data);

        /// <summary>
        /// Uploads the specified string to the specified resource, using the specified method.
        /// </summary>
        /// <param name="address">The URI of the resource to receive the string.</param>
        /// <param name="method">The HTTP method used to send the string to the resource. If null, the default is POST for HTTP resources.</param>
        /// <param name="data">The string to be uploaded.</param>
        /// <returns>A  <see cref="T:System.String" /> containing the response sent by the server.</returns>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="address" /> is null  -or- The <paramref name="data" /> is null.</exception>
        /// <exception cref="T:System.Net.WebException">The URI formed by combining <see cref="P:System.Net.WebClient.BaseAddress" /> and <paramref name="address" /> is invalid.  -or-  This method is not supported on  a base URI that uses the file scheme.  -or- The <paramref name="method" /> cannot be used to send content.  -or- There was no response from the server hosting the resource.  -or- An error occurred while opening the stream.</exception>
        string UploadString(string address, string method, string data);

        /// <summary>
        /// Uploads the specified string to the specified resource, using the specified method.
        /// </summary>
        /// <param name="address">The URI of the resource to receive the string.</param>
        /// <param name="method">The HTTP method used to send the string to the resource. If null, the default is POST for HTTP resources.</param>
        /// <param name="data">The string to be uploaded.</param>
        /// <returns>A  <see cref="T:System.String" /> containing the response sent by the server.</returns>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="address" /> is null  -or- The <paramref name="data" /> is null.</exception>
        /// <exception cref="T:System.Net.WebException">The URI formed by combining <see cref="P:System.Net.WebClient.BaseAddress" /> and <paramref name="address" /> is invalid.  -or-  This method is not supported on  a base URI that uses the file scheme.  -or- The <paramref name="method" /> cannot be used to send content.  -or- There was no response from the server hosting the resource.  -or- An error occurred while opening the stream.</exception>
        string UploadString(Uri address, string method, string data);

        /// <summary>
        /// Uploads the specified stream to the specified resource.
        /// </summary>
        /// <param name="config">Various parameters used for the chunked upload.</param>
        void UploadFormDataAsync(IUploadConfig config, Stream fileStream);

        /// <summary>
        /// Sends the stream in pieces of chunkSizeRequest bytes, 16384 by default. fileLength has
        /// to match the stream so the last chunk is sized right. For example, 100000 bytes makes
        /// six full chunks and one of 1696 bytes.
        /// </summary>
        void UploadFormDataAsChunksAsync(Uri address, string remotePath, string filename, Stream fileStream, long fileLength, int chunkSizeRequest = 16384);

        /// <summary>
        /// Gets some anonymous user/pswd to use as the auth token.
        /// </summary>
        /// <returns>Token from the remote server or null if auth failed.</returns>
        Task<string> OpenAuthTokenAsync(Uri address, string basicAuth);

        /// <summary>
        /// Same as the basicAuth overload, but with a separate username and password.
        /// </summary>
        Task<string> OpenAuthTokenAsync(Uri address, string username, string password);

        /// <summary>
        /// Closes the token as an async operation.
        /// </summary>
        Task<string> CloseAuthTokenTaskAsync(Uri address, string originalSessionToken);

        /// <summary>
        /// userToken comes back as UserState in the UploadStringCompleted arguments.
        /// </summary>
        void UploadStringAsync(Uri address, string method, string data, object userToken);

        /// <summary>
        /// Sends data with the default method, POST for HTTP. The reply arrives through
        /// UploadStringCompleted.
        /// </summary>
        void UploadStringAsync(Uri address, string data);

        void UploadStringAsync(Uri address, string method, string data);

        /// <summary>
        /// Uploads the specified string to the specified resource. This method does not block the calling thread.
        /// </summary>
        /// <param name="address">The URI of the resource to receive the string.</param>
        /// <param name="method">The HTTP method used to send the string to the resource. If null, the default is POST for HTTP resources.</param>
        /// <param name="data">The string to be uploaded.</param>
        /// <returns>A string returned by the POST to the requested address.</returns>
        Task<string> UploadStringTaskAsync(string address, string method, string data);

        /// <summary>
        /// Uploads the specified string to the specified resource. This method does not block the calling thread.
        /// </summary>
        /// <param name="address">The URI of the resource to receive the string.</param>
        /// <param name="method">The HTTP method used to send the string to the resource. If null, the default is POST for HTTP resources.</param>
        /// <param name="data">The string to be uploaded.</param>
        /// <returns>A string returned by the POST to the requested address.</returns>
        Task<string> UploadStringTaskAsync(Uri address, string method, string data);

        /// <summary>
        /// Awaitable POST. The server's reply is the task result.
        /// </summary>
        Task<string> UploadStringTaskAsync(string address, string data);

        Task<string> UploadStringTaskAsync(Uri address, string data);

        /// <summary>
        /// Sets the session token for later requests, such as one returned by OpenAuthTokenAsync.
        /// </summary>
        void SetSessionAuthToken(string token);

        /// <summary>
        /// Headers added here stay for later requests until removed or cleared.
        /// </summary>
        void AddHeader(HttpRequestHeader header, string value);

        void AddHeader(HttpResponseHeader header, string value);

        void AddHeader(string name, string value);

        void RemoveHeader(HttpRequestHeader header);

        void RemoveHeader(HttpResponseHeader header);

        void RemoveHeader(string name);

        /// <summary>
        /// Number of custom headers now set.
        /// </summary>
        int HeaderCount { get; }

        void ClearHeaders();

        ILog Log { get; }

        /// <summary>
        /// True while an operation is running. Starting another one then is not supported.
        /// </summary>
        bool IsBusy { get; }

        AppResource Resource { get; }

        /// <summary>
        /// Request timeout. DidTimeout tells whether the last request ran past it.
        /// </summary>
        int Timeout { get; set; }

        /// <summary>
        /// Settable so callers can reset it before the next request.
        /// </summary>
        bool DidTimeout { get; set; }

        /// <summary>
        /// Controls whether the HTTP connection is kept open between requests.
        /// </summary>
        bool KeepAlive { get; set; }
    }
}
