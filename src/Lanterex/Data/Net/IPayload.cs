namespace Lanterex.Data.Net
{
    /// <summary>
    /// Lowest level packet.
    /// </summary>
    public interface IPayload
    {
        /// <summary>
        /// Met data for the packet.
        /// </summary>
        IPacketDetails Details { get; }
        /// <summary>
        /// Inflate the given object.
        /// </summary>
        T Inflate<T>(T customObject);
        /// <summary>
        /// Creates a summary of the payload.
        /// </summary>
        /// <returns>Returns a dictionary of categories and properties</returns>
        System.Collections.Generic.IDictionary<string, System.Collections.Generic.IDictionary<string, string>
            > ToDictionary();
    }
}
