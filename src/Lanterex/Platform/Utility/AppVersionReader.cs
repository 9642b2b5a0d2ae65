using System;
using System.Reflection;
using System.Threading.Tasks;
using Sharelink.Plugin.Abstractions.Utility;
using Xamarin.Forms;

namespace Lanterex.Platform.Utility
{
    /// <summary>
    /// Reads the installed app's version from the app assembly: Major.Minor.Build is the public
    /// version and Revision the version code, so 2.1.0.45 shows as "2.1.0" and "45". No store is
    /// reachable from this layer, so the installed version is the latest one known.
    /// </summary>
    public class AppVersionReader : IAppVersionReader
    {
        private readonly AssemblyName app = typeof(AppVersionReader).Assembly.GetName();

        public string VersionCode => Math.Max(app.Version.Revision, 0).ToString();

        public string CurrentVersion => app.Version.ToString(3);

        public string BundleIdentifier => app.Name;

        public async Task<bool> IsUpgradeAvailable()
        {
            var latest = await GetLatestVersionNumber();
            return new Version(latest) > new Version(CurrentVersion);
        }

        public Task<string> GetLatestVersionNumber()
        {
            return Task.FromResult(CurrentVersion);
        }

        /// <summary>
        /// Opens the app's store page through the platform's URI handler.
        /// </summary>
        public Task OpenAppInStore()
        {
            Device.OpenUri(new Uri("market://details?id=" + BundleIdentifier));
            return Task.CompletedTask;
        }
    }
}
