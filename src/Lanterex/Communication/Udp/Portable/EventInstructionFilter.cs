/*
 * Lists event instruction filter kinds with fixed values, None being zero.
 */
namespace Lanterex.Communication.Udp.Portable
{
    internal enum EventInstructionFilter
    {
        None = 0,
        PartNumber = 1,
        ModelName = 2,
        Range = 3
    }
}
