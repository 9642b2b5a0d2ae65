/*
 * Every request goes through SendAsync, which builds the headers from the client's state and
 * applies the time limit. Every request except the login call then goes through ReadAsync, which
 * turns an error status into an exception and returns the body bytes. The blocking methods wait on
 * the Task methods. The event-based methods run the Task methods, catch any exception and pass the
 * result or the error to their completed event. State shared across calls is the header table, the
 * session token, the count of requests in flight and the latest upload's cancellation source.
 * OpenAuthTokenAsync only returns a token, which later requests use once it is passed to
 * SetSessionAuthToken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// IWebClient over System.Net.Http. Every request carries the session token as the device's
    /// session cookie when one is set, else Basic credentials when a user name is given, plus the
    /// custom headers. The device serves a self-signed certificate, so any server certificate is
    /// accepted. A request that runs past Timeout fails with a WebException of status Timeout and
    /// sets DidTimeout; an error status fails with a WebException of status ProtocolError. The
    /// progress events are never raised.
    /// </summary>
    public class WebClientImplementation : IWebClient
    {
        /// <summary>
        /// SendAsync uses this name to send the session token, and SessionCookieOf uses it to pick
        /// the token out of a login reply's Set-Cookie headers, so changing it changes both.
        /// </summary>
        private const string SessionCookieName = "NortxeSession";

        private readonly HttpClient client;
        private readonly string username;
        private readonly string password;
        /// <summary>
        /// Names compare case-insensitively, so adding "accept" after "Accept" replaces the value
        /// instead of adding a second entry. Every use takes a lock, because requests can read the
        /// table while callers change it.
        /// </summary>
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// SetSessionAuthToken replaces this value, and SendAsync reads it for each request, so a
        /// new token applies from the next request sent.
        /// </summary>
        private string sessionToken;
        /// <summary>
        /// Holds only the latest form upload's source. Starting a second upload replaces it, after
        /// which CancelUploadFormDataAsync reaches only the newer one.
        /// </summary>
        private CancellationTokenSource uploadCancellation;
        /// <summary>
        /// The number of requests in flight, changed with Interlocked in SendAsync. IsBusy reports
        /// true while it is above zero.
        /// </summary>
        private int running;
        /// <summary>
        /// Makes a second Dispose do nothing, so Disposed is raised only once.
        /// </summary>
        private bool disposed;

        public WebClientImplementation(string username, string password, string sessionToken, AppResource resource, int timeout)
        {
            this.username = username;
            this.password = password;
            this.sessionToken = sessionToken;
            Resource = resource;
            Timeout = timeout;

            // Cookies are sent and read by hand, so the session token is the only cookie.
            var handler = new HttpClientHandler
            {
                UseCookies = false,
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            };
            // HttpClient's own timeout is switched off, so the per-request limit set in SendAsync
            // from Timeout is the only limit, and a change to Timeout applies from the next
            // request.
            client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        public event DownloadDataCompletedEventHandler<byte[]> DownloadDataCompleted;

        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        public event UploadStringCompletedEventHandler UploadStringCompleted;

        public event UploadProgressChangedEventHandler UploadProgressChanged;

        public event UploadDataCompletedEventHandler UploadDataCompleted;

        public event EventHandler Disposed;

        /// <summary>
        /// No logger is attached; the app logs through its CrossUtility.
        /// </summary>
        public ILog Log { get; }

        /// <summary>
        /// The volatile read lets a caller on another thread see the latest count.
        /// </summary>
        public bool IsBusy => Volatile.Read(ref running) > 0;

        public AppResource Resource { get; }

        /// <summary>
        /// In milliseconds; zero or less waits without limit.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// SendAsync clears it at the start of each request and sets it only when the time limit
        /// ends that request. When requests overlap, any of them may clear or set it.
        /// </summary>
        public bool DidTimeout { get; set; }

        /// <summary>
        /// When false, each request carries "Connection: close".
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public int HeaderCount => headers.Count;

        public Task<byte[]> DownloadDataTaskAsync(string address)
        {
            // new Uri throws UriFormatException for a malformed or relative string, before any
            // request is made.
            return DownloadDataTaskAsync(new Uri(address));
        }

        public async Task<byte[]> DownloadDataTaskAsync(Uri address)
        {
            // The response is disposed when the bytes have been read and also when ReadAsync
            // throws on an error status.
            using (var response = await SendAsync(HttpMethod.Get, address, null, null, CancellationToken.None))
            {
                return await ReadAsync(response);
            }
        }

        public byte[] DownloadData(string address)
        {
            // Blocks the calling thread until the download finishes. GetAwaiter().GetResult()
            // rethrows the original exception instead of wrapping it in an AggregateException.
            return DownloadDataTaskAsync(address).GetAwaiter().GetResult();
        }

        public void DownloadDataAsync(Uri address)
        {
            DownloadDataAsync(address, null);
        }

        /// <summary>
        /// async void: every exception is caught and reported through the event, so none reaches
        /// the caller.
        /// </summary>
        public async void DownloadDataAsync(Uri address, object userToken)
        {
            byte[] result = null;
            Exception error = null;
            try
            {
                result = await DownloadDataTaskAsync(address);
            }
            catch (Exception e)
            {
                error = e;
            }
            // The event is raised after success or failure alike. Cancelled is always false,
            // because this path takes no cancellation token.
            DownloadDataCompleted?.Invoke(this, new WebClientCompletedEventArgs(result, error, false, userToken));
        }

        public string UploadString(string address, string data)
        {
            return UploadString(new Uri(address), null, data);
        }

        public string UploadString(Uri address, string data)
        {
            return UploadString(address, null, data);
        }

        public string UploadString(string address, string method, string data)
        {
            return UploadString(new Uri(address), method, data);
        }

        public string UploadString(Uri address, string method, string data)
        {
            return UploadStringTaskAsync(address, method, data).GetAwaiter().GetResult();
        }

        public Task<string> UploadStringTaskAsync(string address, string data)
        {
            return UploadStringTaskAsync(new Uri(address), null, data);
        }

        public Task<string> UploadStringTaskAsync(Uri address, string data)
        {
            return UploadStringTaskAsync(address, null, data);
        }

        public Task<string> UploadStringTaskAsync(string address, string method, string data)
        {
            return UploadStringTaskAsync(new Uri(address), method, data);
        }

        /// <summary>
        /// Sends data as UTF-8 text with the given method, POST when null, and returns the reply as
        /// text.
        /// </summary>
        public async Task<string> UploadStringTaskAsync(Uri address, string method, string data)
        {
            // A null body throws before any request is made. An empty string is allowed and sends
            // an empty body.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // StringContent marks the body "text/plain; charset=utf-8". A Content-Type added with
            // AddHeader replaces this in SendAsync.
            var content = new StringContent(data, Encoding.UTF8);
            // For example, method "PUT" sends a PUT, and a null method sends a POST.
            using (var response = await SendAsync(new HttpMethod(method ?? "POST"), address, content, null, CancellationToken.None))
            {
                return Encoding.UTF8.GetString(await ReadAsync(response));
            }
        }

        public void UploadStringAsync(Uri address, string data)
        {
            UploadStringAsync(address, null, data, null);
        }

        public void UploadStringAsync(Uri address, string method, string data)
        {
            UploadStringAsync(address, method, data, null);
        }

        public async void UploadStringAsync(Uri address, string method, string data, object userToken)
        {
            string result = null;
            Exception error = null;
            try
            {
                result = await UploadStringTaskAsync(address, method, data);
            }
            catch (Exception e)
            {
                error = e;
            }
            // As with downloads, the caller learns of any failure only through Error, and
            // Cancelled is always false.
            UploadStringCompleted?.Invoke(this, new WebClientCompletedEventArgs(result, error, false, userToken));
        }

        public void UploadFormDataAsync(IUploadConfig config, Stream fileStream)
        {
            // Returns at once, and the reply arrives later through UploadDataCompleted.
            UploadFormData(config.Address, config.RemotePath, config.Filename, fileStream, config.ChunkSizeRequest);
        }

        public void UploadFormDataAsChunksAsync(Uri address, string remotePath, string filename, Stream fileStream, long fileLength, int chunkSizeRequest = 16384)
        {
            UploadFormData(address, remotePath, filename, fileStream, chunkSizeRequest);
        }

        public void CancelUploadFormDataAsync()
        {
            // Does nothing until an upload has started.
            uploadCancellation?.Cancel();
        }

        /// <summary>
        /// Posts a multipart form with the remote path as field "path" and the stream as file
        /// "file", read from the stream chunkSize bytes at a time. UploadDataCompleted reports the
        /// reply.
        /// </summary>
        private async void UploadFormData(Uri address, string remotePath, string filename, Stream fileStream, int chunkSize)
        {
            // Each upload gets its own source, stored in the field so CancelUploadFormDataAsync
            // can reach it while this upload runs.
            var cancellation = new CancellationTokenSource();
            uploadCancellation = cancellation;
            byte[] result = null;
            Exception error = null;
            try
            {
                // A null remote path is sent as an empty "path" field. chunkSize sets the
                // StreamContent buffer, so 8192 copies 8192 bytes at a time, and 0 or a negative
                // value uses 16384.
                var form = new MultipartFormDataContent
                {
                    { new StringContent(remotePath ?? string.Empty), "path" },
                    { new StreamContent(fileStream, chunkSize > 0 ? chunkSize : 16384), "file", filename }
                };
                // When the upload is cancelled, the OperationCanceledException passes through
                // SendAsync's filter unchanged, so DidTimeout stays false.
                using (var response = await SendAsync(HttpMethod.Post, address, form, null, cancellation.Token))
                {
                    result = await ReadAsync(response);
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            // Cancelled is true whenever a cancel was requested on this upload's source. UserState
            // is always null.
            UploadDataCompleted?.Invoke(this, new WebClientCompletedEventArgs(result, error, cancellation.IsCancellationRequested, null));
        }

        /// <summary>
        /// Posts to the login address with basicAuth as the Authorization header. The token is the
        /// session cookie the reply sets, or else the reply's text.
        /// </summary>
        public async Task<string> OpenAuthTokenAsync(Uri address, string basicAuth)
        {
            // The given authorization replaces any Basic header, but a session token already set
            // still goes along as the cookie.
            using (var response = await SendAsync(HttpMethod.Post, address, null, basicAuth, CancellationToken.None))
            {
                // A failed login returns null instead of throwing, unlike the calls that read
                // through ReadAsync.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                // For example, "Set-Cookie: NortxeSession=abc123; Path=/" gives "abc123".
                var cookie = SessionCookieOf(response);
                if (cookie != null)
                {
                    return cookie;
                }

                // The body is trimmed, so a reply with no cookie and only whitespace in its body
                // gives null.
                var text = (await response.Content.ReadAsStringAsync()).Trim();
                return text.Length == 0 ? null : text;
            }
        }

        public Task<string> OpenAuthTokenAsync(Uri address, string username, string password)
        {
            // The pair applies to this call only, and the client's own user name and password stay
            // unchanged.
            return OpenAuthTokenAsync(address, Credentials.Basic(username, password));
        }

        /// <summary>
        /// Posts to the logout address with originalSessionToken as the session cookie and returns
        /// the reply's text.
        /// </summary>
        public async Task<string> CloseAuthTokenTaskAsync(Uri address, string originalSessionToken)
        {
            // In SendAsync extraHeaders win over the stored token, so this request carries the
            // original token even after SetSessionAuthToken has replaced it.
            var request = new Dictionary<string, string> { { "Cookie", SessionCookieName + "=" + originalSessionToken } };
            using (var response = await SendAsync(HttpMethod.Post, address, null, null, CancellationToken.None, request))
            {
                // An error status throws a WebException through ReadAsync.
                return Encoding.UTF8.GetString(await ReadAsync(response));
            }
        }

        public void SetSessionAuthToken(string token)
        {
            // Applies from the next request. With a null or empty token, requests fall back to
            // Basic credentials when a user name was given.
            sessionToken = token;
        }

        public void AddHeader(HttpRequestHeader header, string value)
        {
            // The WebHeaderCollection only turns the enum value into its header name, for example
            // HttpRequestHeader.ContentType into "Content-Type", which GetKey(0) reads back.
            AddHeader(new WebHeaderCollection { { header, value } }.GetKey(0), value);
        }

        public void AddHeader(HttpResponseHeader header, string value)
        {
            // The same name lookup, for a response header enum value.
            AddHeader(new WebHeaderCollection { { header, value } }.GetKey(0), value);
        }

        public void AddHeader(string name, string value)
        {
            lock (headers)
            {
                // The indexer replaces an existing value under any casing of the name.
                headers[name] = value;
            }
        }

        public void RemoveHeader(HttpRequestHeader header)
        {
            // The empty value only serves to look up the header's name.
            RemoveHeader(new WebHeaderCollection { { header, string.Empty } }.GetKey(0));
        }

        public void RemoveHeader(HttpResponseHeader header)
        {
            RemoveHeader(new WebHeaderCollection { { header, string.Empty } }.GetKey(0));
        }

        public void RemoveHeader(string name)
        {
            lock (headers)
            {
                // Removing a name that is not stored does nothing.
                headers.Remove(name);
            }
        }

        public void ClearHeaders()
        {
            lock (headers)
            {
                headers.Clear();
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            // Disposing the HttpClient also disposes the handler it was built with, and any later
            // request throws ObjectDisposedException.
            client.Dispose();
            // Raised after the client is disposed.
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// authorization, when given, replaces the client's own credentials; extraHeaders replace
        /// headers of the same name, including the session cookie.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri address, HttpContent content, string authorization, CancellationToken cancel, IDictionary<string, string> extraHeaders = null)
        {
            // In the event-based methods this exception reaches the caller as Error.
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            var request = new HttpRequestMessage(method, address) { Content = content };
            request.Headers.ConnectionClose = !KeepAlive;

            // Sources are applied in order, and a later one overwrites an earlier header of the
            // same name under any casing: cookie or Basic credentials, then the authorization
            // argument, then stored headers, then extraHeaders. So AddHeader("authorization", "X")
            // overrides Basic.
            var all = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // A token takes priority, so with a token and a user name both set only the cookie is
            // sent.
            if (!string.IsNullOrEmpty(sessionToken))
            {
                all["Cookie"] = SessionCookieName + "=" + sessionToken;
            }
            else if (!string.IsNullOrEmpty(username))
            {
                all["Authorization"] = Credentials.Basic(username, password);
            }
            if (authorization != null)
            {
                all["Authorization"] = authorization;
            }
            // The stored headers are copied under the lock, so AddHeader on another thread cannot
            // change the table while it is being read.
            lock (headers)
            {
                foreach (var header in headers)
                {
                    all[header.Key] = header.Value;
                }
            }
            foreach (var header in extraHeaders ?? new Dictionary<string, string>())
            {
                all[header.Key] = header.Value;
            }
            // Request headers refuse content headers such as Content-Type. When there is a body,
            // such a header replaces the content's own value. Without a body it is dropped.
            foreach (var header in all)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            DidTimeout = false;
            // The count goes up before the send and down in finally, so IsBusy stays true for the
            // whole send, failure included.
            Interlocked.Increment(ref running);
            // The linked source is cancelled either by the caller's token or by the timer.
            using (var limit = CancellationTokenSource.CreateLinkedTokenSource(cancel))
            {
                if (Timeout > 0)
                {
                    // For example, a Timeout of 5000 cancels 5 seconds from now, covering connect,
                    // headers and body.
                    limit.CancelAfter(Timeout);
                }
                try
                {
                    // The whole body is read before this returns, so the timeout covers it too.
                    return await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, limit.Token);
                }
                catch (OperationCanceledException) when (!cancel.IsCancellationRequested)
                {
                    // The filter separates a time-out from a caller's cancel. A cancelled caller
                    // token lets the original exception pass unchanged.
                    DidTimeout = true;
                    throw new WebException("The operation has timed out.", WebExceptionStatus.Timeout);
                }
                finally
                {
                    Interlocked.Decrement(ref running);
                }
            }
        }

        private static async Task<byte[]> ReadAsync(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // For example, a 404 reply throws "The remote server returned an error: (404) Not
                // Found.".
                throw new WebException($"The remote server returned an error: ({(int)response.StatusCode}) {response.ReasonPhrase}.", WebExceptionStatus.ProtocolError);
            }
            return await response.Content.ReadAsByteArrayAsync();
        }

        private static string SessionCookieOf(HttpResponseMessage response)
        {
            // Without Set-Cookie the login falls back to the reply's text.
            if (!response.Headers.TryGetValues("Set-Cookie", out var cookies))
            {
                return null;
            }

            var prefix = SessionCookieName + "=";
            // Only the part of each cookie before its first ';' is compared, case-sensitively, and
            // the first match wins. "nortxesession=abc" does not match, and because the prefix
            // includes '=', "NortxeSessionX=abc" does not either.
            var cookie = cookies.Select(c => c.Split(';')[0].Trim()).FirstOrDefault(c => c.StartsWith(prefix, StringComparison.Ordinal));
            return cookie?.Substring(prefix.Length);
        }
    }
}
