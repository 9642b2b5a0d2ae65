namespace Lanterex.Platform.Abstractions.Utility
{
    using System.Threading.Tasks;

    /// <summary>
    /// Platform-neutral view of the installed app's version and store listing. Callers compare
    /// CurrentVersion with GetLatestVersionNumber or just ask IsUpgradeAvailable.
    /// </summary>
    public interface IVersionReader
    {
        /// <summary>
        /// VersionCode is kept apart from CurrentVersion, so the build number and the public
        /// version string can differ.
        /// </summary>
        string VersionCode { get; }
        string CurrentVersion { get; }
        string BundleIdentifier { get; }

        /// <summary>
        /// Asynchronous call to AppStore to determine if any newer build is available for this app
        /// </summary>
        /// <returns>true or false to determin if latest build is available</returns>
        /// <remarks>iOS sims show true most times. for some reason their store doesnt identify all correct app pages</remarks>
        Task<bool> IsUpgradeAvailable();

        /// <summary>
        /// Gets the Latest release public version number
        /// </summary>
        /// <returns>iTunes store release version number, s/b same in GooglePlay</returns>
        Task<string> GetLatestVersionNumber();

        /// <summary>
        /// Callback to prompt user and also display on-line app description page
        /// </summary>
        Task OpenAppInStore();
    }
}
