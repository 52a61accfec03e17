// Stand-in for the Unity engine's Resources, ScriptableObject and TextAsset: loads give blank placeholder assets named after the path
// (a ScriptableObject is data, not art: it gets the values of its shipped data file Resources/<path>.json, and without one
// it is not there, null, as the engine gives for a missing asset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (var n in new[] { "Awake", "OnEnable" })
                for (var t = type; t != null && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    var m = t.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m == null) continue;
                    try { m.Invoke(so, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class TextAsset : Object
    {
        readonly string m_Text = "";
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        static Type Guess(string path)
        {
            string n = path.StartsWith("Sounds/Source/") || path.StartsWith("Sounds/Sounds/") ? "UnityEngine.AudioClip"
                : path.StartsWith("Sounds/SHMixer") ? "UnityEngine.Audio.AudioMixer"
                : path.StartsWith("Fonts/") ? "UnityEngine.Font"
                : path.StartsWith("Materials/Textures/") ? "UnityEngine.Texture2D"
                : path.StartsWith("Materials/") ? "UnityEngine.Material" : null;
            return (n == null ? null : typeof(Object).Assembly.GetType(n)) ?? typeof(GameObject);
        }

        public static Object Load(string path) => Load(path, Guess(path));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance == typeof(Object) ? Guess(path) : systemTypeInstance;
            if (s_Cache.TryGetValue((path, type), out var cached) && cached != null) return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object o;
            if (type == typeof(GameObject)) o = SoundPrefab(Engine.CreatePrefab(name), path);
            else if (typeof(Component).IsAssignableFrom(type)) o = type.IsAbstract ? null : Engine.CreatePrefab(name).AddComponent(type);
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = type.IsAbstract ? null : Fill(ScriptableObject.CreateInstance(type), path);
            else o = Blank(type);
            if (o == null) return null;
            o.name = name;
            return s_Cache[(path, type)] = o;
        }

        // A data asset that ships with the game is a JSON file Resources/<path>.json (field name -> value) next to the
        // program, in the working directory or in src/ under it; its values are set on the loaded asset (none: not there).
        static Object Fill(Object asset, string path)
        {
            string file = new[] { AppContext.BaseDirectory, Environment.CurrentDirectory, Path.Combine(Environment.CurrentDirectory, "src") }
                .Select(root => Path.Combine(root, "Resources", path + ".json")).FirstOrDefault(File.Exists);
            if (file == null) return null;
            foreach (var p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
            {
                var f = asset.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                f?.SetValue(asset, JsonSerializer.Deserialize(p.Value.GetRawText(), f.FieldType));
            }
            return asset;
        }

        // A sound prefab ("Sounds/...") holds an AudioSource with a blank clip, as the game's sound prefabs do.
        static GameObject SoundPrefab(GameObject prefab, string path)
        {
            if (path.StartsWith("Sounds/")) prefab.AddComponent<AudioSource>().clip = AudioClip.Create(prefab.name, 0, 1, 44100, false);
            return prefab;
        }

        static Object Blank(Type type)
        {
            if (type.IsAbstract) return null;
            foreach (var c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length))
            {
                try { return (Object)c.Invoke(c.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); }
                catch (Exception) { }
            }
            return null;
        }

        public static Object[] LoadAll(string path) => new Object[0];
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
