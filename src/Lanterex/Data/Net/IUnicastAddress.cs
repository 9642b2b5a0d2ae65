namespace Lanterex.Data.Net
{
    /// <summary>
    /// Holds information about a unicast address (MAC Address) used to identify the underlying network capabilities.
    /// </summary>
    public interface IUnicastAddress
    {
        /// <summary>
        /// The physical to receive
        /// </summary>
        string MacAddress { get; set; }
        /// <summary>
        /// Optional host address to receive the current IP of the physical address.
        /// </summary>
        string HostAddress { get; set; }
        /// <summary>
        /// Ture if you can send a broadcast.  When unicast addresses are given but can not receive broadcasts
        /// GetMac and GetamachostbyName must be used to resolve an ip given a known physical address
        /// </summary>
        bool CanBroadcast { get; }
    }
}
