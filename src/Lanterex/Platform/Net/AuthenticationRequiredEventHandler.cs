/*
 * Handler signature that passes a sender and settable credential data: username, password, access
 * code and connect status.
 */
namespace Lanterex.Platform.Net
{
    public delegate void AuthenticationRequiredEventHandler(object sender, ICredentialEventArg e);
}
