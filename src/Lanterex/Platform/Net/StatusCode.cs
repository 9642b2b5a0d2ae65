namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Values 1000 to 1015 are the standard WebSocket close codes. Values from 4000 are in the
    /// protocol's private range and are app-defined. The type is long so it can hold any received
    /// code.
    /// </summary>
    public enum StatusCode : long
    {
        /// <summary>
        /// Normal.
        /// </summary>
        Normal = 1000,
        /// <summary>
        /// Going away.
        /// </summary>
        GoingAway = 1001,
        /// <summary>
        /// Protocol error.
        /// </summary>
        ProtocolError = 1002,
        /// <summary>
        /// Unhandled type.
        /// </summary>
        UnhandledType = 1003,
        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = 1004,
        /// <summary>
        /// Status not received error.
        /// </summary>
        NoStatusReceived = 1005,
        /// <summary>
        /// Abnormal error.
        /// </summary>
        Abnormal = 1006,
        /// <summary>
        /// InvalidUTF8 error.
        /// </summary>
        InvalidUTF8 = 1007,
        /// <summary>
        /// Policy violated.
        /// </summary>
        PolicyViolated = 1008,
        /// <summary>
        /// Message too big.
        /// </summary>
        MessageTooBig = 1009,
        /// <summary>
        /// Missing extension.
        /// </summary>
        MissingExtension = 1010,
        /// <summary>
        /// Internal error.
        /// </summary>
        InternalError = 1011,
        /// <summary>
        /// Service restart.
        /// </summary>
        ServiceRestart = 1012,
        /// <summary>
        /// Try again later.
        /// </summary>
        TryAgainLater = 1013,
        /// <summary>
        /// Bad gateway.
        /// </summary>
        BadGateway = 1014,
        /// <summary>
        /// TLS handshake error.
        /// </summary>
        TLSHandshake = 1015,

        /// <summary>
        /// Unknown error.
        /// </summary>
        Unknown = 4000,

        /// <summary>
        /// Android does not support secure connections.
        /// </summary>
        JoshuaNeedsToAddAndroidSupport = 4001,

        /// <summary>
        /// User changed their username/password/access code.
        /// </summary>
        PasswordChanged = 4002
    }
}
