// Stand-in for Xam.Plugins.Settings (Plugin.Settings.Abstractions.ISettings): the members the app calls.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);

        void Clear();
    }
}
