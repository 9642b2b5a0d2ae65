using System;

namespace Lanterex.IOC
{
    /// <summary>
    /// The process-wide resolver, set once at start-up by the platform head.
    /// </summary>
    public static class Resolver
    {
        private static IResolver current;

        public static bool IsSet => current != null;

        public static void SetResolver(IResolver resolver)
        {
            current = resolver;
        }

        /// <summary>
        /// Null for a type that was not registered; throws while no resolver has been set.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            var resolver = current;
            if (resolver == null)
            {
                throw new InvalidOperationException("The resolver has not been set.");
            }
            return resolver.Resolve<T>();
        }
    }
}
