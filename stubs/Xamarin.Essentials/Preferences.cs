// Stand-in for Xamarin.Essentials (not the real library): Preferences, kept as key=value lines (URI-escaped) in LocalApplicationData/preferences.txt.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Each call rereads preferences.txt under one lock and each Set rewrites the whole file,
    /// unlike Xamarin.Essentials, which uses the platform's preference store; booleans are kept as
    /// "True" or "False" text.
    /// </summary>
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "preferences.txt");

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var i = line.IndexOf('=');
                    if (i > 0)
                        values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                }
            }
            return values;
        }

        static void Save(Dictionary<string, string> values)
        {
            var lines = new List<string>();
            foreach (var kv in values)
                lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, lines);
        }

        public static bool ContainsKey(string key)
        {
            lock (gate)
                return Load().ContainsKey(key);
        }

        public static string Get(string key, string defaultValue)
        {
            lock (gate)
                return Load().TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            return bool.TryParse(Get(key, (string)null), out var v) ? v : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Save(values);
            }
        }

        public static void Set(string key, bool value)
        {
            Set(key, value.ToString());
        }
    }
}
