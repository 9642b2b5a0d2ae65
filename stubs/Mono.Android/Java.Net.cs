// Stand-in for Mono.Android: Java.Net (URL, HttpURLConnection over System.Net.Http, HttpStatus,
// Socket, InetAddress).
using System;
using System.Net.Http;

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        readonly Uri uri;

        public URL(string spec)
        {
            // A malformed spec throws UriFormatException from System.Uri here, where Java's URL
            // throws MalformedURLException.
            uri = new Uri(spec);
        }

        public URLConnection OpenConnection()
        {
            // Any scheme gets an HttpURLConnection here, while Java chooses the connection class
            // by protocol.
            return new HttpURLConnection(uri);
        }
    }

    public abstract class URLConnection : Java.Lang.Object
    {
    }

    public enum HttpStatus
    {
        NoContent = 204,
    }

    /// <summary>A GET request sent on Connect; ConnectTimeout (ms) bounds the whole request.</summary>
    public class HttpURLConnection : URLConnection
    {
        readonly Uri uri;
        readonly HttpRequestMessage request;
        HttpClient client;
        HttpResponseMessage response;

        internal HttpURLConnection(Uri uri)
        {
            this.uri = uri;
            request = new HttpRequestMessage(HttpMethod.Get, uri);
        }

        public int ConnectTimeout { get; set; }

        public void SetRequestProperty(string key, string value)
        {
            request.Headers.TryAddWithoutValidation(key, value);
        }

        public void Connect()
        {
            if (response != null)
            {
                return;
            }
            client = new HttpClient();
            if (ConnectTimeout > 0)
            {
                client.Timeout = TimeSpan.FromMilliseconds(ConnectTimeout);
            }
            try
            {
                response = client.Send(request);
            }
            catch (HttpRequestException e)
            {
                throw new Java.IO.IOException(e.Message);
            }
            catch (OperationCanceledException e)
            {
                throw new Java.IO.IOException(e.Message);
            }
        }

        public HttpStatus ResponseCode
        {
            get
            {
                Connect();
                // Only 204 has a name in this stub's HttpStatus, while Mono.Android's enum names
                // the standard status codes.
                return (HttpStatus)(int)response.StatusCode;
            }
        }

        /// <summary>-1 when the response gives no length.</summary>
        public int ContentLength
        {
            get
            {
                Connect();
                return (int)(response.Content.Headers.ContentLength ?? -1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                response?.Dispose();
                request.Dispose();
                client?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class Socket : Java.Lang.Object
    {
    }

    public class InetAddress : Java.Lang.Object
    {
    }
}
