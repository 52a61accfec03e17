// Stand-in for the Unity engine's Shader: Find gives a shader of that name, PropertyToID gives stable ids, global floats, vectors and keywords are kept (other global values are dropped).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        static readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        static readonly HashSet<string> keywords = new HashSet<string>();

        Shader() { }

        public static Shader Find(string name)
        {
            // Any name gives a shader here, made on first request and reused after that. Unity
            // returns null for a name it has no shader for.
            if (!shaders.TryGetValue(name, out Shader s) || s == null)
                shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                    ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        public static void WarmupAllShaders() { }

        public static void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public static void SetGlobalFloat(string name, float value) { floats[PropertyToID(name)] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { vectors[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int id, Color value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void SetGlobalMatrix(int id, Matrix4x4 value) { }

        public static float GetGlobalFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0f; }
        public static float GetGlobalFloat(string name) { return GetGlobalFloat(PropertyToID(name)); }
        public static Vector4 GetGlobalVector(string name) { return vectors.TryGetValue(PropertyToID(name), out Vector4 v) ? v : Vector4.zero; }
    }
}
