/*
 * Adapts the settings plugin to ISettings. The adapter is created lazily on the first read of
 * Current, and each of its calls is passed unchanged to the plugin's own Current instance.
 */
using System;
using Lanterex.Platform.Abstractions;

namespace Lanterex.Platform
{
    /// <summary>
    /// The platform's persisted key-value store, kept by the settings plugin.
    /// </summary>
    public static class CrossSettings
    {
        private static readonly Lazy<ISettings> implementation = new Lazy<ISettings>(() => new PluginSettings());

        public static ISettings Current => implementation.Value;

        private class PluginSettings : ISettings
        {
            public T GetValueOrDefault<T>(string key, T defaultValue) => Plugin.Settings.CrossSettings.Current.GetValueOrDefault(key, defaultValue);

            public bool AddOrUpdateValue<T>(string key, T value) => Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(key, value);
        }
    }
}
