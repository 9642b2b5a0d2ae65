/*
 * Platform names; Unknown is the zero default; ViewExtensions.ResolveSize singles out iOS.
 */
namespace Lanterex.Platform.Abstractions
{
    public enum Platform
    {
        Unknown,
        iOS,
        Android,
        UWP,
        Apple,
        MacOS,
        iPhone,
        WindowsStore,
        WPFxUWP,
        WindowsClassic,
        Mac
    }
}
