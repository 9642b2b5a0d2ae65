/*
 * Result of a permission check; Unknown, the zero value, is the default.
 */
namespace Lanterex.Platform.Abstractions
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}
