namespace Lanterex.Platform.Abstractions
{
    /// <summary>
    /// IP address checks.
    /// </summary>
    public interface IIP
    {
        bool LooksLikeAnIPv4Address(string hostOrAddress);
    }
}
