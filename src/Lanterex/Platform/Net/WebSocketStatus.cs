/*
 * Connection and authentication states of a websocket session, running from connecting and
 * connected through password, access-code and moderator outcomes to timeouts, lookup and network
 * failures; ICredentialEventArg and IWebSocketErrorEventArgs both report a value of this type.
 */
namespace Lanterex.Platform.Net
{
    public enum WebSocketStatus
    {
        /// <summary>
        /// The zero value, so a status field that was never set reads as None.
        /// </summary>
        None = 0,
        Connecting = 1,
        Connected = 2,
        PasswordRequired = 3,
        InvalidPassword = 4,
        CorrectPasswordButInvalidAccessCode = 5,
        InvalidAccessCode = 6,
        Disconnected = 7,
        Timeout = 8,
        DNSLookupFailure = 9,
        Error = 10,
        IncompatibleHardware = 11,
        ModeratorApprovalRequired = 12,
        UsernameIsEmpty_UserMustSelectRole = 13,
        NotFoundError404 = 14,
        UnkonwnError = 15,
        ExceededMaxConnectionCount = 16,
        InvalidPresentationMode = 17,
        Unknown = 18,
        AuthenticationFailed = 19,
        AuthorizationRequired = 20,
        AuthenticationRequired = 21,
        WSC_OPEN_NET_ERROR = 22,
        NEEDS_LOGIN = 23,
        RequestAccess = 24,
        ServiceAccessinDenied = 25,
    }
}
