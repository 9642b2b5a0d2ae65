namespace Lanterex.Platform.Abstractions
{
    /// <summary>
    /// Network interfaces.
    /// </summary>
    public interface INic
    {
    }
}
