namespace Lanterex.Data.Net
{
    /// <summary>
    /// Defines a range of addresses used to filter discovered devices.
    /// </summary>
    public interface IAddressRange
    {
        /// <summary>
        /// True if the given address lies within the range.
        /// </summary>
        /// <param name="sourceAddress">Address to check</param>
        bool IsWithinRange(string sourceAddress);
    }
}
