/*
 * Describes a websocket close: the status code, the reason text, whether it closed cleanly and who
 * closed it.
 */
namespace Lanterex.Platform.Net
{
    public interface IWebSocketClosedEventArgs
    {
        StatusCode Code { get; set; }

        string Reason { get; set; }

        bool WasClean { get; set; }

        ConnectionClosedIdentity Identity { get; set; }
    }
}
