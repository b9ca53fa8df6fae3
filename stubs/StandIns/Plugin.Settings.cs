// Stand-in for Plugin.Settings: values kept in a small file in the folder the app's database uses
// (Environment.SpecialFolder.Personal), so they survive a restart.
using System.Globalization;
using System.Text.Json;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        sealed class FileSettings : ISettings
        {
            string path;
            Dictionary<string, string> values;

            // The file is read again only when the folder has changed.
            Dictionary<string, string> Values()
            {
                var current = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.json");
                if (current != path)
                {
                    values = File.Exists(current) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(current)) : new();
                    path = current;
                }
                return values;
            }

            public T GetValueOrDefault<T>(string key, T defaultValue)
            {
                lock (this)
                    return Values().TryGetValue(key, out var text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                lock (this)
                {
                    var text = Convert.ToString(value, CultureInfo.InvariantCulture);
                    if (Values().TryGetValue(key, out var old) && old == text) return false;
                    values[key] = text;
                    File.WriteAllText(path, JsonSerializer.Serialize(values));
                    return true;
                }
            }
        }
    }
}
