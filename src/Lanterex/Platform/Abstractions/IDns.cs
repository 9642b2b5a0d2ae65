namespace Lanterex.Platform.Abstractions
{
    /// <summary>
    /// Name resolution.
    /// </summary>
    public interface IDns
    {
    }
}
