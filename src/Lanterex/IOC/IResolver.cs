namespace Lanterex.IOC
{
    /// <summary>
    /// Hands out what a container holds. Resolving a type that was never registered gives null.
    /// </summary>
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }
}
