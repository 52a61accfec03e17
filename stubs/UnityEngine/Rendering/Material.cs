// Stand-in for the Unity engine's Material: keeps every value, texture, matrix and keyword set on it; nothing draws.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        Dictionary<int, Matrix4x4> matrices = new Dictionary<int, Matrix4x4>();
        Dictionary<int, Vector4> textureST = new Dictionary<int, Vector4>();
        List<string> keywords = new List<string>();
        internal Renderer owner;

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public string[] shaderKeywords { get { return keywords.ToArray(); } set { keywords = new List<string>(value ?? new string[0]); } }
        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        public bool HasProperty(int id)
        {
            return floats.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id) || matrices.ContainsKey(id)
                || id == Shader.PropertyToID("_Color") || id == Shader.PropertyToID("_MainTex");
        }

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            textures = new Dictionary<int, Texture>(source.textures);
            matrices = new Dictionary<int, Matrix4x4>(source.matrices);
            textureST = new Dictionary<int, Vector4>(source.textureST);
            keywords = new List<string>(source.keywords);
        }

        public void SetFloat(int id, float value) { floats[id] = value; }
        public void SetFloat(string name, float value) { floats[Shader.PropertyToID(name)] = value; }
        public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0f; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public void SetInt(int id, int value) { floats[id] = value; }
        public void SetInt(string name, int value) { SetInt(Shader.PropertyToID(name), value); }
        public int GetInt(int id) { return (int)GetFloat(id); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(int id, Vector4 value) { vectors[id] = value; }
        public void SetVector(string name, Vector4 value) { vectors[Shader.PropertyToID(name)] = value; }
        public Vector4 GetVector(int id) { return vectors.TryGetValue(id, out Vector4 v) ? v : Vector4.zero; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }

        // A color never set reads white, the usual default of a shader's color property.
        public void SetColor(int id, Color value) { vectors[id] = new Vector4(value.r, value.g, value.b, value.a); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(int id) { return vectors.TryGetValue(id, out Vector4 v) ? new Color(v.x, v.y, v.z, v.w) : Color.white; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

        public void SetTexture(int id, Texture value) { textures[id] = value; }
        public void SetTexture(string name, Texture value) { textures[Shader.PropertyToID(name)] = value; }
        public Texture GetTexture(int id) { return textures.TryGetValue(id, out Texture v) ? v : null; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

        public void SetMatrix(int id, Matrix4x4 value) { matrices[id] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { matrices[Shader.PropertyToID(name)] = value; }
        public Matrix4x4 GetMatrix(int id) { return matrices.TryGetValue(id, out Matrix4x4 v) ? v : Matrix4x4.identity; }
        public Matrix4x4 GetMatrix(string name) { return GetMatrix(Shader.PropertyToID(name)); }

        Vector4 ST(string name) { return textureST.TryGetValue(Shader.PropertyToID(name), out Vector4 v) ? v : new Vector4(1f, 1f, 0f, 0f); }
        public void SetTextureOffset(string name, Vector2 value) { Vector4 v = ST(name); textureST[Shader.PropertyToID(name)] = new Vector4(v.x, v.y, value.x, value.y); }
        public void SetTextureScale(string name, Vector2 value) { Vector4 v = ST(name); textureST[Shader.PropertyToID(name)] = new Vector4(value.x, value.y, v.z, v.w); }
        public Vector2 GetTextureOffset(string name) { Vector4 v = ST(name); return new Vector2(v.z, v.w); }
        public Vector2 GetTextureScale(string name) { Vector4 v = ST(name); return new Vector2(v.x, v.y); }
    }
}
