// Stand-in for Unity's PlayerPrefs (UnityEngine): string preferences kept in a JSON file whose path
// the host sets, written on Save() and when the application quits.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string _filePath = "playerprefs.json";
        static Dictionary<string, string> values;

        public static string filePath
        {
            get { return _filePath; }
            set { _filePath = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(_filePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_filePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void DeleteAll() { Values.Clear(); }

        public static void Save() { File.WriteAllText(_filePath, JsonSerializer.Serialize(Values)); }
    }
}
