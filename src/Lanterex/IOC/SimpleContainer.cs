using System;
using System.Collections.Generic;

namespace Lanterex.IOC
{
    /// <summary>
    /// One factory per registered type. A later registration of the same type replaces the earlier
    /// one. The container is also its own resolver.
    /// </summary>
    public class SimpleContainer : IDependencyContainer, IResolver
    {
        private readonly Dictionary<Type, Func<IResolver, object>> factories = new Dictionary<Type, Func<IResolver, object>>();

        public IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class
        {
            lock (factories)
            {
                factories[typeof(T)] = resolver => func(resolver);
            }
            return this;
        }

        public IResolver GetResolver()
        {
            return this;
        }

        /// <summary>
        /// Only the exact registered type is found: registering IFoo does not make Foo resolvable.
        /// </summary>
        public T Resolve<T>() where T : class
        {
            Func<IResolver, object> factory;
            lock (factories)
            {
                if (!factories.TryGetValue(typeof(T), out factory))
                {
                    return null;
                }
            }
            // Run outside the lock, so a factory may resolve other types.
            return (T)factory(this);
        }
    }
}
