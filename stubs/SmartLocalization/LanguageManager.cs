// Stand-in for SmartLocalization: loads the shipped Resources/Localization/Language.<code>.txt files (key<TAB>text a line).
using System.Collections.Generic;
using System.IO;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }

    public class LanguageManager
    {
        private const string DefaultLanguage = "en";
        private const string FilePrefix = "Language.";
        private const string FileSuffix = ".txt";

        private static LanguageManager _instance;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get { return _instance ?? (_instance = new LanguageManager()); }
        }

        private static string Folder
        {
            get { return Path.Combine(UnityEngine.Resources.RootPath, "Localization"); }
        }

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        private LanguageManager()
        {
            ChangeLanguage(DefaultLanguage);
        }

        // An unknown code falls back to English.
        public void ChangeLanguage(string languageCode)
        {
            string file = Path.Combine(Folder, FilePrefix + languageCode + FileSuffix);
            if (!File.Exists(file))
            {
                languageCode = DefaultLanguage;
                file = Path.Combine(Folder, FilePrefix + languageCode + FileSuffix);
            }

            var texts = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        texts[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                }
            }
            _texts = texts;
            CurrentlyLoadedCulture = Culture(languageCode);
        }

        // Null when the key is missing, as SmartLocalization answers.
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : null;
        }

        private static SmartCultureInfo Culture(string code)
        {
            return new SmartCultureInfo(code);
        }
    }
}
