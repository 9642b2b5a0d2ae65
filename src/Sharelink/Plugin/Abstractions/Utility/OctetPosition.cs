namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// Place of an octet in a dotted IPv4 address, left to right.
    /// </summary>
    public enum OctetPosition
    {
        First,
        Second,
        Third,
        Fourth
    }
}
