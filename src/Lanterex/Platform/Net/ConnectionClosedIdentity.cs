/*
 * Who or what ended a connection, with UnKnown as the zero default.
 */
namespace Lanterex.Platform.Net
{
    public enum ConnectionClosedIdentity
    {
        UnKnown = 0,
        ClosedByClient = 1,
        ClosedByServer = 2,
        ClosedByModerator = 3,
        LostConnection = 4
    }
}
