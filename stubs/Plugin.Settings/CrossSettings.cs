// Stand-in for Xam.Plugins.Settings (Plugin.Settings.CrossSettings): values kept in a JSON file,
// so they survive a restart. The file is named by the environment variable SHARELINK_SETTINGS,
// else it lies under the user's local application data.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        /// <summary>
        /// Values go to a JSON file here, whereas the plugin on Android keeps them in
        /// SharedPreferences.
        /// </summary>
        private static readonly Lazy<ISettings> implementation = new Lazy<ISettings>(() => new JsonFileSettings(FilePath()));

        public static ISettings Current => implementation.Value;

        private static string FilePath()
        {
            var path = Environment.GetEnvironmentVariable("SHARELINK_SETTINGS");
            if (!string.IsNullOrEmpty(path))
                return path;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharelink", "settings.json");
        }
    }

    public class JsonFileSettings : ISettings
    {
        private readonly object locker = new object();
        private readonly string path;

        public JsonFileSettings(string path)
        {
            this.path = path;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (locker)
            {
                var values = Load();
                // Any type that Json.NET can convert is read and written here, whereas the plugin
                // handles only a fixed set of value types.
                return values.TryGetValue(key, out var token) && token.Type != JTokenType.Null ? token.ToObject<T>() : defaultValue;
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (locker)
            {
                var values = Load();
                var token = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                if (values.TryGetValue(key, out var old) && JToken.DeepEquals(old, token))
                    return false;
                values[key] = token;
                Save(values);
                return true;
            }
        }

        public void Clear()
        {
            lock (locker)
                Save(new Dictionary<string, JToken>());
        }

        private Dictionary<string, JToken> Load()
        {
            if (!File.Exists(path))
                return new Dictionary<string, JToken>();
            return JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? new Dictionary<string, JToken>();
        }

        private void Save(Dictionary<string, JToken> values)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
