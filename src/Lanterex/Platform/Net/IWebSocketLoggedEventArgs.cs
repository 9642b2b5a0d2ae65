/*
 * Carries the response string that a websocket logged.
 */
namespace Lanterex.Platform.Net
{
    public interface IWebSocketLoggedEventArgs
    {
        string Response { get; set; }
    }
}
