// Stand-in for the Unity engine's Material: keeps every value, texture and matrix set on it; nothing draws.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        Dictionary<int, Matrix4x4> matrices = new Dictionary<int, Matrix4x4>();
        internal Renderer owner;

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// Kept apart from the vector table, so SetVector("_MainTex_ST", ...) leaves it unchanged,
        /// unlike Unity, where texture offset and scale live in that property.
        /// </summary>
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public void CopyPropertiesFromMaterial(Material source)
        {
            // Copies the shader as well, unlike Unity, whose CopyPropertiesFromMaterial keeps this
            // material's own shader.
            shader = source.shader;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            textures = new Dictionary<int, Texture>(source.textures);
            matrices = new Dictionary<int, Matrix4x4>(source.matrices);
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }

        public void SetFloat(int id, float value) { floats[id] = value; }
        public void SetFloat(string name, float value) { floats[Shader.PropertyToID(name)] = value; }
        public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0f; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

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
    }
}
