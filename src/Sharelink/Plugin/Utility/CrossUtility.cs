/*
 * Exposes one lazily created IAppUtility through the static Current property; a
 * UtilityImplementation is built on first access.
 */
using System;
using System.Threading;

using Sharelink.Plugin.Abstractions.Utility;

namespace Sharelink.Plugin.Utility
{
    public class CrossUtility
    {
        /// <summary>
        /// With PublicationOnly, concurrent first callers may each run the factory, but only the
        /// first finished instance is stored and handed to all of them.
        /// </summary>
        private static Lazy<IAppUtility> Implementation = new Lazy<IAppUtility>(() => CreateInstance(), LazyThreadSafetyMode.PublicationOnly);

        public static IAppUtility Current
        {
            get
            {
                var instance = Implementation.Value;
                // This guard turns a missing implementation into the NotImplementedException built
                // below.
                if (instance == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return instance;
            }
        }

        private static IAppUtility CreateInstance()
        {
            return new UtilityImplementation();
        }

        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}
