namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// The app's IP address checks, adding validation and clean-up to the platform's.
    /// </summary>
    public interface IIP : Lanterex.Platform.Abstractions.IIP
    {
        bool IsValid(string address);

        /// <summary>
        /// On success result holds the address with leading zeros removed from each octet.
        /// </summary>
        bool TryParse(string address, out string result);

        bool LooksLikeAnIPv4orIPv6Address(string hostOrAddress);
    }
}
