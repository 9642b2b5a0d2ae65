using System.Collections.Generic;
using System.Threading.Tasks;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Plugin.Abstractions
{
    /// <summary>
    /// Runtime permissions: check, ask the user, or send the user to the app's settings page.
    /// </summary>
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        /// <summary>
        /// The result holds one status for each permission asked for.
        /// </summary>
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        bool OpenAppSettings();
    }
}
