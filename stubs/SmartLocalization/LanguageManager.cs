// Small working replacement for the SmartLocalization library: one plain JSON file per language
// ("<languageCode>.json" holding a "texts" object of key -> text; en-US is loaded first, else the first
// file by name), read from LanguageManager.DataPath (default: the first existing Resources/Localization
// folder next to the program, in the working directory, or in src/ under the working directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SmartLocalization
{
    public class LanguageManager
    {
        public const string DefaultLanguageCode = "en-US";
        public static string DataPath;
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance => instance ??= new LanguageManager();

        LanguageManager()
        {
            if (File.Exists(FileOf(DefaultLanguageCode))) { Load(DefaultLanguageCode); return; }
            var files = Directory.Exists(Folder()) ? Directory.GetFiles(Folder(), "*.json") : new string[0];
            Array.Sort(files, StringComparer.Ordinal);
            if (files.Length > 0) Load(Path.GetFileNameWithoutExtension(files[0]));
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

        void Load(string code)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(FileOf(code)));
            texts = new Dictionary<string, string>();
            if (doc.RootElement.TryGetProperty("texts", out var t))
                foreach (var p in t.EnumerateObject()) texts[p.Name] = p.Value.GetString();
        }

        public void ChangeLanguage(string languageCode)
        {
            if (!File.Exists(FileOf(languageCode)))
            {
                UnityEngine.Debug.LogError("SmartLocalization: language not supported: " + languageCode);
                return;
            }
            Load(languageCode);
        }

        public bool HasKey(string key) => texts.ContainsKey(key);

        public string GetTextValue(string key) => key != null && texts.TryGetValue(key, out var v) ? v : null;
    }
}
