namespace Lanterex.Data.Net
{
    /// <summary>
    /// Carries one received discovery packet.
    /// </summary>
    public interface IUdpMessageEventArgs
    {
        /// <summary>
        /// Received payload.
        /// </summary>
        IPayload Payload { get; }

        /// <summary>
        /// Create a string summary of the payload.
        /// </summary>
        string ToString();
    }
}
