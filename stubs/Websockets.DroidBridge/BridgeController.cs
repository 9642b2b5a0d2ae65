// Stand-in for Websockets.DroidBridge: BridgeController, one websocket connection over
// System.Net.WebSockets.ClientWebSocket. Open connects in the background (url, subprotocol,
// headers, credentials, connect timeout) and reports to the proxy: RaiseOpened, RaiseMessage for
// each text message, RaiseError on a failure, RaiseClosed when an open connection ends. The
// device's self-signed certificate is accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Websockets.DroidBridge
{
    public class BridgeController : Java.Lang.Object
    {
        const int CloseTimeoutMillis = 5000;

        readonly BridgeProxy proxy;
        readonly object sendGate = new object();
        ClientWebSocket socket;
        volatile bool closing;

        public BridgeController(BridgeProxy proxy)
        {
            this.proxy = proxy;
        }

        public void Open(string url, string protocol, string username, string password, IDictionary<string, string> headers, int timeoutMillisec)
        {
            // The app gives the websocket's http(s) address; ClientWebSocket takes only ws(s).
            var uri = new Uri(url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? "ws" + url.Substring(4) : url);
            var s = new ClientWebSocket();
            s.Options.CollectHttpResponseDetails = true;
            s.Options.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            if (!string.IsNullOrEmpty(protocol))
            {
                s.Options.AddSubProtocol(protocol);
            }
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    s.Options.SetRequestHeader(header.Key, header.Value);
                }
            }
            if (!string.IsNullOrEmpty(username))
            {
                s.Options.Credentials = new NetworkCredential(username, password);
            }
            var certificate = proxy.CertificateData;
            if (certificate != null && certificate.Length > 0)
            {
                s.Options.ClientCertificates.Add(X509CertificateLoader.LoadPkcs12(certificate, proxy.CertificateKey));
            }
            socket = s;
            closing = false;
            Task.Run(() => RunAsync(s, uri, timeoutMillisec));
        }

        async Task RunAsync(ClientWebSocket s, Uri uri, int timeoutMillisec)
        {
            try
            {
                using (var timeout = new CancellationTokenSource(timeoutMillisec > 0 ? timeoutMillisec : Timeout.Infinite))
                {
                    await s.ConnectAsync(uri, timeout.Token).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                if (!closing)
                {
                    proxy.RaiseError(ConnectError(s, uri, e));
                }
                return;
            }
            proxy.RaiseOpened();
            try
            {
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (true)
                {
                    var result = await s.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        if (s.State == WebSocketState.CloseReceived)
                        {
                            await s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
                        }
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        // Only text messages are passed on.
                        if (result.MessageType == WebSocketMessageType.Text)
                        {
                            proxy.RaiseMessage(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                        }
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception e)
            {
                if (!closing)
                {
                    proxy.RaiseError(e.Message);
                }
            }
            s.Dispose();
            proxy.RaiseClosed();
        }

        /// <summary>
        /// A refused upgrade reads "... but was 'CODE Reason'" and an unknown host "Unable to
        /// resolve host ...", as the app expects of the bridge.
        /// </summary>
        static string ConnectError(ClientWebSocket s, Uri uri, Exception e)
        {
            if (s.HttpStatusCode != 0 && s.HttpStatusCode != HttpStatusCode.SwitchingProtocols)
            {
                return "Expected HTTP 101 response but was '" + (int)s.HttpStatusCode + " " + Reason(s.HttpStatusCode) + "'";
            }
            for (var inner = e; inner != null; inner = inner.InnerException)
            {
                if (inner is SocketException socketError && IsNameResolutionError(socketError.SocketErrorCode))
                {
                    return "Unable to resolve host \"" + uri.Host + "\": " + socketError.Message;
                }
            }
            return e.Message;
        }

        static bool IsNameResolutionError(SocketError error)
        {
            return error == SocketError.HostNotFound || error == SocketError.TryAgain || error == SocketError.NoData || error == SocketError.NoRecovery;
        }

        /// <summary>The status name in words, e.g. NotFound gives "Not Found".</summary>
        static string Reason(HttpStatusCode code)
        {
            var name = code.ToString();
            var words = new StringBuilder();
            foreach (var c in name)
            {
                if (char.IsUpper(c) && words.Length > 0)
                {
                    words.Append(' ');
                }
                words.Append(c);
            }
            return words.ToString();
        }

        public void Send(string message)
        {
            var s = socket;
            if (s == null || s.State != WebSocketState.Open)
            {
                throw new InvalidOperationException("The websocket is not open.");
            }
            var bytes = Encoding.UTF8.GetBytes(message);
            lock (sendGate)
            {
                s.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Sends the close frame (or gives up connecting); if the server does not close within
        /// five seconds the connection is aborted.
        /// </summary>
        public void Close()
        {
            var s = socket;
            if (s == null)
            {
                return;
            }
            closing = true;
            Task.Run(async () =>
            {
                try
                {
                    if (s.State == WebSocketState.Open || s.State == WebSocketState.CloseReceived)
                    {
                        using (var timeout = new CancellationTokenSource(CloseTimeoutMillis))
                        {
                            await s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token).ConfigureAwait(false);
                        }
                        await Task.Delay(CloseTimeoutMillis).ConfigureAwait(false);
                    }
                }
                catch (Exception)
                {
                }
                if (s.State != WebSocketState.Closed)
                {
                    s.Abort();
                }
            });
        }
    }
}
