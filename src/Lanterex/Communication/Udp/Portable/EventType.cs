/*
 * Names UDP client event kinds with fixed values; zero means None.
 */
namespace Lanterex.Communication.Udp.Portable
{
    internal enum EventType
    {
        None = 0,
        DataReceived = 1,
        DataSent = 2,
        BroadcastStarted = 3,
        BroadcastStopped = 4
    }
}
