namespace Lanterex.Platform
{
    /// <summary>
    /// Logger that a component exposes through its Log property.
    /// </summary>
    public interface ILog
    {
    }
}
