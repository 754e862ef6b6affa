// Part of the engine stand-in (replaces Unity): PlayerPrefs, kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        /// <summary>
        /// Prefs are kept in a tab-separated text file under persistentDataPath and read on first
        /// use, whereas Unity keeps them in a platform store such as the Windows registry or a
        /// macOS plist file.
        /// </summary>
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        // One line per key: the key and its value, each escaped, separated by a tab.
        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(loadedFrom))
                    {
                        foreach (string line in File.ReadAllLines(loadedFrom, Encoding.UTF8))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        // Written to the file on Save and when the application quits, as in the engine.
        private static void Set(string key, string value)
        {
            Values[key] = value;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int result;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            string s;
            float result;
            return Values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            if (values == null)
            {
                return;
            }
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(Escape(pair.Key) + "\t" + Escape(pair.Value));
            }
            File.WriteAllLines(FilePath, lines, Encoding.UTF8);
        }
    }
}
