using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The tests share process-wide state (the resolver, the Locator, the discovery port), so they run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sharelink.Tests
{
    /// <summary>
    /// Points the settings store at a file of the test run's own before any test touches it.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string SettingsPath = Path.Combine(Path.GetTempPath(), "sharelink-tests-" + Guid.NewGuid().ToString("N"), "settings.json");

        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("SHARELINK_SETTINGS", SettingsPath);
        }
    }
}
