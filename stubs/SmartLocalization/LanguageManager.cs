// Small working replacement for the SmartLocalization library: one plain JSON file per language
// ("<languageCode>.json" holding englishName, nativeName and a "texts" object of key -> text),
// read from LanguageManager.DataPath (default: the first existing Resources/Localization folder
// next to the program, in the working directory, or in src/ under the working directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode, englishName, nativeName;
        public bool isRightToLeft;

        public SmartCultureInfo(string languageCode, string englishName, string nativeName, bool isRightToLeft)
        {
            this.languageCode = languageCode; this.englishName = englishName; this.nativeName = nativeName; this.isRightToLeft = isRightToLeft;
        }
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager
    {
        public const string DefaultLanguageCode = "en-US";
        public static string DataPath;
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance => instance ??= new LanguageManager();
        // Kept for the library's API: the stand-in is no scene object, so it lives for the whole run.
        public static void SetDontDestroyOnLoad() { }

        public event ChangeLanguageEventHandler OnChangeLanguage;
        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        LanguageManager()
        {
            var langs = GetSupportedLanguages();
            var start = langs.Find(c => c.languageCode == DefaultLanguageCode) ?? (langs.Count > 0 ? langs[0] : null);
            if (start != null) Load(start.languageCode);
            else UnityEngine.Debug.LogWarning("SmartLocalization: no language files in " + Folder());
        }

        static string Folder()
        {
            if (DataPath != null) return DataPath;
            foreach (var root in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory, Path.Combine(Environment.CurrentDirectory, "src") })
            {
                var p = Path.Combine(root, "Resources", "Localization");
                if (Directory.Exists(p)) return p;
            }
            return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization");
        }

        static string FileOf(string code) => Path.Combine(Folder(), code + ".json");

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            var list = new List<SmartCultureInfo>();
            if (!Directory.Exists(Folder())) return list;
            var files = Directory.GetFiles(Folder(), "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(f));
                var r = doc.RootElement;
                list.Add(new SmartCultureInfo(Path.GetFileNameWithoutExtension(f), Str(r, "englishName"), Str(r, "nativeName"), false));
            }
            return list;
        }

        static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetString() : null;

        public bool IsLanguageSupported(string languageCode) => File.Exists(FileOf(languageCode));

        void Load(string code)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(FileOf(code)));
            var r = doc.RootElement;
            texts = new Dictionary<string, string>();
            if (r.TryGetProperty("texts", out var t))
                foreach (var p in t.EnumerateObject()) texts[p.Name] = p.Value.GetString();
            CurrentlyLoadedCulture = new SmartCultureInfo(code, Str(r, "englishName"), Str(r, "nativeName"), false);
        }

        public void ChangeLanguage(SmartCultureInfo cultureInfo) => ChangeLanguage(cultureInfo.languageCode);

        public void ChangeLanguage(string languageCode)
        {
            if (!IsLanguageSupported(languageCode))
            {
                UnityEngine.Debug.LogError("SmartLocalization: language not supported: " + languageCode);
                return;
            }
            Load(languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        public bool HasKey(string key) => texts.ContainsKey(key);

        public string GetTextValue(string key) => key != null && texts.TryGetValue(key, out var v) ? v : null;
    }
}
