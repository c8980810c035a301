// Stand-in for Xamarin.Essentials written for this project: preferences kept as a JSON file
// (preferences.json) in FileSystem.AppDataDirectory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value preferences that outlive the process. The file is read on every call, so a
    /// change of FileSystem.AppDataDirectory takes effect at once.
    /// </summary>
    public static class Preferences
    {
        private const string FileName = "preferences.json";

        private static readonly object _lock = new object();

        public static string Get(string key, string defaultValue)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static DateTime Get(string key, DateTime defaultValue)
        {
            lock (_lock)
            {
                if (Load().TryGetValue(key, out var value)
                    && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var binary))
                {
                    return DateTime.FromBinary(binary);
                }

                return defaultValue;
            }
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public static void Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }

                Save(values);
            }
        }

        /// <summary>
        /// Dates are kept with their kind (DateTime.ToBinary), so local times come back local.
        /// </summary>
        public static void Set(string key, DateTime value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = value.ToBinary().ToString(CultureInfo.InvariantCulture);
                Save(values);
            }
        }

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, FileName);

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }

            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                ?? new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            var path = FilePath;
            var temporaryPath = path + ".tmp";
            File.WriteAllText(temporaryPath, JsonSerializer.Serialize(values));
            File.Move(temporaryPath, path, true);
        }
    }
}
