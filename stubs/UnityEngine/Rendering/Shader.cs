// Stand-in for the Unity engine's Shader: Find gives a shader of that name, PropertyToID gives stable ids, global values and keywords are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        static readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        static readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        static readonly Dictionary<int, Matrix4x4> matrices = new Dictionary<int, Matrix4x4>();
        static readonly HashSet<string> keywords = new HashSet<string>();

        Shader() { }

        public static Shader Find(string name)
        {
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

        public static void SetGlobalFloat(int id, float value) { floats[id] = value; }
        public static void SetGlobalFloat(string name, float value) { floats[PropertyToID(name)] = value; }
        public static void SetGlobalInt(int id, int value) { floats[id] = value; }
        public static void SetGlobalInt(string name, int value) { floats[PropertyToID(name)] = value; }
        public static void SetGlobalVector(int id, Vector4 value) { vectors[id] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { vectors[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int id, Color value) { vectors[id] = new Vector4(value.r, value.g, value.b, value.a); }
        public static void SetGlobalColor(string name, Color value) { SetGlobalColor(PropertyToID(name), value); }
        public static void SetGlobalTexture(int id, Texture value) { textures[id] = value; }
        public static void SetGlobalTexture(string name, Texture value) { textures[PropertyToID(name)] = value; }
        public static void SetGlobalMatrix(int id, Matrix4x4 value) { matrices[id] = value; }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { matrices[PropertyToID(name)] = value; }

        public static float GetGlobalFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0f; }
        public static float GetGlobalFloat(string name) { return GetGlobalFloat(PropertyToID(name)); }
        public static int GetGlobalInt(int id) { return (int)GetGlobalFloat(id); }
        public static int GetGlobalInt(string name) { return (int)GetGlobalFloat(name); }
        public static Vector4 GetGlobalVector(int id) { return vectors.TryGetValue(id, out Vector4 v) ? v : Vector4.zero; }
        public static Vector4 GetGlobalVector(string name) { return GetGlobalVector(PropertyToID(name)); }
        public static Color GetGlobalColor(int id) { Vector4 v = GetGlobalVector(id); return new Color(v.x, v.y, v.z, v.w); }
        public static Color GetGlobalColor(string name) { return GetGlobalColor(PropertyToID(name)); }
        public static Texture GetGlobalTexture(int id) { return textures.TryGetValue(id, out Texture v) ? v : null; }
        public static Texture GetGlobalTexture(string name) { return GetGlobalTexture(PropertyToID(name)); }
        public static Matrix4x4 GetGlobalMatrix(int id) { return matrices.TryGetValue(id, out Matrix4x4 v) ? v : Matrix4x4.identity; }
        public static Matrix4x4 GetGlobalMatrix(string name) { return GetGlobalMatrix(PropertyToID(name)); }
    }
}
