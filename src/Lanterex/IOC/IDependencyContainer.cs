using System;

namespace Lanterex.IOC
{
    /// <summary>
    /// Takes registrations. The factory runs on each resolve and gets the container's resolver, so
    /// returning a captured instance gives a singleton and returning a new object gives one per call.
    /// </summary>
    public interface IDependencyContainer
    {
        IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class;
    }
}
