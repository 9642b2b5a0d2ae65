/*
 * Kinds of device access; Unknown, the zero value, is the default.
 */
namespace Lanterex.Platform.Abstractions
{
    public enum Permission
    {
        Unknown,
        Camera,
        Microphone,
        Photos,
        Storage
    }
}
