/*
 * Credentials passed with an authentication-required event: username, password, access code and
 * connect status.
 */
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Data.Abstractions.Websocket
{
  public interface ICredentialEventArg
  {
    string Username { get; set; }
    string Password { get; set; }
    string AccessCode { get; set; }
    ConnectStatus ConnectStatus { get; set; }
  }
}
