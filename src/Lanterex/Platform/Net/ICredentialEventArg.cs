/*
 * Credential data exchanged with authentication handlers; every property has a setter, so a
 * handler can fill in username, password, access code and status.
 */
namespace Lanterex.Platform.Net
{
    public interface ICredentialEventArg
    {
        string Username { get; set; }
        string Password { get; set; }
        string AccessCode { get; set; }
        WebSocketStatus ConnectStatus { get; set; }
    }
}
