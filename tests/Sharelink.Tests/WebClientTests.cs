/*
 * Checks the platform web client against a local HttpListener started in the constructor and
 * closed on Dispose. xUnit builds a new instance for each test, so each test gets its own listener
 * and port. The Serve loop records every request it receives in a queue, and LastRequest takes
 * them out in arrival order so a test can inspect the headers the client sent. The tests cover
 * credentials versus a session token, login and logout, and timing out.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Lanterex.Platform.Net;
using Sharelink.Data.Abstractions;
using Xunit;

namespace Sharelink.Tests
{
    /// <summary>
    /// Runs only inside a network namespace of its own (README): the server listens on 127.0.0.1.
    /// </summary>
    public class WebClientTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentQueue<HttpListenerRequest> requests = new ConcurrentQueue<HttpListenerRequest>();
        private readonly string root;

        public WebClientTests()
        {
            // Binding to port 0 lets the system choose a free port; the probe is stopped again so
            // that HttpListener can take that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            root = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(root + "/");
            listener.Start();
            // Serve is not awaited: it ends when Dispose closes the listener, because
            // GetContextAsync then throws and the catch returns.
            Task.Run(Serve);
        }

        /// <summary>
        /// /api/login answers with a token, /slow never answers, anything else with "body".
        /// </summary>
        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                requests.Enqueue(context.Request);
                // A /slow request is still recorded, but it is never answered or closed, so the
                // client waits until its own timeout.
                if (context.Request.Url.AbsolutePath == "/slow")
                {
                    continue;
                }
                // The login reply ends in a newline, and the login test expects the token without
                // it.
                var body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/api/login" ? "token-1\n" : "body");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private HttpListenerRequest LastRequest()
        {
            // Fails the test if the server saw no request that has not already been checked.
            Assert.True(requests.TryDequeue(out var request));
            return request;
        }

        public void Dispose()
        {
            listener.Close();
        }

        [Fact]
        public async Task Downloads_carry_the_credentials_or_the_session_token_the_client_was_created_with()
        {
            // With an empty session token the client sends Basic credentials and no cookie.
            using (var client = CrossNet.WebClient.Create("admin", "secret", "", null, 10000))
            {
                var bytes = await client.DownloadDataTaskAsync(new Uri(root + "/www/public/.settings/settings.json"));
                Assert.Equal("body", Encoding.UTF8.GetString(bytes));
                var request = LastRequest();
                Assert.Equal(Credentials.Basic("admin", "secret"), request.Headers["Authorization"]);
                Assert.Null(request.Headers["Cookie"]);
            }

            // With a session token the client sends it as the NortxeSession cookie and no
            // Authorization header, here through the event-based download.
            using (var client = CrossNet.WebClient.Create("admin", "secret", "abc", null, 10000))
            {
                var done = new TaskCompletionSource<IDownloadDataCompletedEventArgs<byte[]>>();
                client.DownloadDataCompleted += (s, e) => done.SetResult(e);
                client.DownloadDataAsync(new Uri(root + "/thumbnail.png"));
                Assert.Equal("body", Encoding.UTF8.GetString((await done.Task).Result));
                var request = LastRequest();
                Assert.Equal("NortxeSession=abc", request.Headers["Cookie"]);
                Assert.Null(request.Headers["Authorization"]);
            }
        }

        [Fact]
        public async Task Login_returns_the_token_and_logout_hands_it_back()
        {
            using (var client = CrossNet.WebClient.Create("admin", "secret", "", null, 10000))
            {
                var token = await client.OpenAuthTokenAsync(new Uri(root + "/api/login"), Credentials.Basic("admin", "secret"));
                Assert.Equal("token-1", token);
                Assert.Equal(Credentials.Basic("admin", "secret"), LastRequest().Headers["Authorization"]);

                // Logout sends the token that login returned as the session cookie.
                await client.CloseAuthTokenTaskAsync(new Uri(root + "/api/logout"), token);
                var request = LastRequest();
                Assert.Equal("/api/logout", request.Url.AbsolutePath);
                Assert.Equal("NortxeSession=token-1", request.Headers["Cookie"]);
            }
        }

        [Fact]
        public async Task A_request_past_the_timeout_fails_and_sets_DidTimeout()
        {
            // The timeout of 300 is far below the 10000 used elsewhere, so the unanswered /slow
            // request fails quickly with a Timeout status and sets DidTimeout.
            using (var client = CrossNet.WebClient.Create("", "", "", null, 300))
            {
                var error = await Assert.ThrowsAsync<WebException>(() => client.DownloadDataTaskAsync(new Uri(root + "/slow")));
                Assert.Equal(WebExceptionStatus.Timeout, error.Status);
                Assert.True(client.DidTimeout);
            }
        }
    }
}
