namespace Lanterex.Data.Net
{
    /// <summary>
    /// Holds all possible values of the packet.
    /// </summary>
    public interface IPacketDetails
    {
        /// <summary>
        /// Default holds the fixed fields and Custom holds the keyed commands.
        /// </summary>
        IDefaultPayload Default { get; }
        ICustomPayload Custom { get; }
    }
}
