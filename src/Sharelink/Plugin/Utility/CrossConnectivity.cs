using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sharelink.Plugin.Utility
{
    /// <summary>
    /// Reachability of a remote host, through one shared instance.
    /// </summary>
    public class CrossConnectivity
    {
        static Lazy<CrossConnectivity> implementation = new Lazy<CrossConnectivity>(() => new CrossConnectivity(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        CrossConnectivity() { }

        public static CrossConnectivity Current
        {
            get { return implementation.Value; }
        }

        /// <summary>
        /// True when a TCP connection to the uri's host and port (the scheme's default port when the
        /// uri names none, e.g. 443 for https) is accepted within the timeout. A refused or failed
        /// connection, or one still pending when the timeout ends, gives false.
        /// </summary>
        public async Task<bool> IsRemoteReachable(Uri uri, TimeSpan timeout)
        {
            using (var client = new TcpClient())
            {
                var connect = client.ConnectAsync(uri.Host, uri.Port);
                var first = await Task.WhenAny(connect, Task.Delay(timeout));
                if (first != connect)
                {
                    // Disposing the client ends the pending attempt; its fault is observed here.
                    _ = connect.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    return false;
                }
                try
                {
                    await connect;
                    return client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
