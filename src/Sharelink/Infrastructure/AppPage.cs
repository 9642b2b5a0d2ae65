/*
 * Enumerates app pages; All comes first, so it is the default value zero.
 */
namespace Sharelink.Infrastructure
{
    public enum AppPage
    {
        All,
        Favorites,
        ManualAdded,
        Profile
    }
}
