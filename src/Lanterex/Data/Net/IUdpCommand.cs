namespace Lanterex.Data.Net
{
    /// <summary>
    /// Models a command used during Udp operations.
    /// </summary>
    public interface IUdpCommand
    {
        /// <summary>
        /// Unique name of the command.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Generated hex from command factory.
        /// </summary>
        byte[] Command { get; }
        /// <summary>
        /// Response sent by the hardware.
        /// </summary>
        string Response { get; }

        /// <summary>
        /// The position of the command within its payload.
        /// </summary>
        int Index { get; }
    }
}
