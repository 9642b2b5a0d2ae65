using System;
using Lanterex.Platform.Abstractions;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Entry to the platform's network services: web clients and the lookups of INet.
    /// </summary>
    public static class CrossNet
    {
        public static class WebClient
        {
            /// <summary>
            /// sessionToken may be empty; timeout is in milliseconds.
            /// </summary>
            public static IWebClient Create(string username, string password, string sessionToken, AppResource resource, int timeout)
            {
                return new WebClientImplementation(username, password, sessionToken, resource, timeout);
            }
        }

        public static class Utility
        {
            private static readonly Lazy<INet> current = new Lazy<INet>(() => new NetImplementation());

            public static INet Current => current.Value;
        }
    }
}
