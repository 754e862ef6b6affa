// Stand-in for the SmartLocalization plugin: the loaded language's texts, by key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// The texts come from the language files that ship with the game: Resources/Localization/&lt;code&gt;.txt
    /// beside the game's assemblies, one "KEY=text" a line ("\n" in a text is a line break; blank lines
    /// and lines starting with '#' are skipped). A key is "Category.Name" when it belongs to a category.
    /// The language "en" is loaded first. A key the loaded language doesn't hold gives the key itself.
    /// </summary>
    public class LanguageManager : MonoBehaviour
    {
        public const string DefaultLanguageCode = "en";

        private static LanguageManager instance;

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        /// <summary>
        /// The one language manager; made, with the default language loaded, when first asked for.
        /// </summary>
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        /// <summary>
        /// Keeps the language manager (made now if there is none) across scene loads.
        /// </summary>
        public static void SetDontDestroyOnLoad()
        {
            DontDestroyOnLoad(Instance.gameObject);
        }

        private static string LanguageFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"); }
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            Load(DefaultLanguageCode);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// The languages that have a language file, ordered by code.
        /// </summary>
        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            var languages = new List<SmartCultureInfo>();
            if (Directory.Exists(LanguageFolder))
            {
                var codes = new List<string>();
                foreach (string file in Directory.GetFiles(LanguageFolder, "*.txt"))
                {
                    codes.Add(Path.GetFileNameWithoutExtension(file));
                }
                codes.Sort(StringComparer.Ordinal);
                foreach (string code in codes)
                {
                    languages.Add(CultureOf(code));
                }
            }
            return languages;
        }

        /// <summary>
        /// Loads that language's texts and tells every OnChangeLanguage handler.
        /// </summary>
        public void ChangeLanguage(string languageCode)
        {
            Load(languageCode);
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(this);
            }
        }

        /// <summary>
        /// The loaded text of the key; the key itself when the language doesn't hold it.
        /// </summary>
        public string GetTextValue(string key)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// The keys of the loaded language that are in the category ("Category.Name").
        /// </summary>
        public List<string> GetKeysWithinCategory(string category)
        {
            var keys = new List<string>();
            string prefix = category + ".";
            foreach (string key in texts.Keys)
            {
                if (key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    keys.Add(key);
                }
            }
            return keys;
        }

        private void Load(string languageCode)
        {
            texts.Clear();
            CurrentlyLoadedCulture = CultureOf(languageCode);
            string path = Path.Combine(LanguageFolder, languageCode + ".txt");
            if (!File.Exists(path))
            {
                Debug.LogWarning("No language file " + path);
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || separator <= 0)
                {
                    continue;
                }
                texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
            }
        }

        private static SmartCultureInfo CultureOf(string languageCode)
        {
            return new SmartCultureInfo(languageCode, CultureInfo.GetCultureInfo(languageCode).EnglishName);
        }
    }
}
