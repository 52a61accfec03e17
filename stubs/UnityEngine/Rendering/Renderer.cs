// Stand-in for the Unity engine's Renderer kinds (MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer, ParticleSystemRenderer): they keep their materials and settings; nothing draws.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool on = true;

        public bool enabled { get { return on; } set { on = value; } }
        // Nothing draws: a renderer counts as seen while it is enabled on an active object.
        public bool isVisible { get { return on && gameObject.activeInHierarchy; } }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool castShadows { get { return shadowCastingMode != ShadowCastingMode.Off; } set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; } }
        public bool receiveShadows { get; set; } = true;

        /// <summary>
        /// This stub base renderer has no geometry, so its bounds are an empty box at the object's
        /// position; Unity gives the world box of what the renderer draws.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value == null ? new Material[0] : (Material[])value.Clone(); } }

        // As in the engine, reading material(s) gives this renderer its own copies of the shared materials, made once.
        Material Instance(int i)
        {
            Material m = shared[i];
            if (m != null && m.owner != this) shared[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }
        public Material material { get { return shared.Length > 0 ? Instance(0) : null; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get { for (int i = 0; i < shared.Length; i++) Instance(i); return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        internal static Bounds WorldBounds(Transform t, Mesh mesh)
        {
            if (mesh == null) return new Bounds(t.position, Vector3.zero);
            Bounds local = mesh.bounds;
            Bounds world = new Bounds(t.TransformPoint(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z)));
            return world;
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds { get { MeshFilter f = GetComponent<MeshFilter>(); return WorldBounds(transform, f != null ? f.sharedMesh : null); } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public override Bounds bounds { get { return WorldBounds(transform, sharedMesh); } }
        /// <summary>
        /// This stub copies the shared mesh as stored, or clears the target when there is none;
        /// Unity bakes the mesh in its current skinned pose.
        /// </summary>
        public void BakeMesh(Mesh mesh) { if (sharedMesh != null) sharedMesh.CopyTo(mesh); else mesh.Clear(); }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount { get { return positions.Length; } set { System.Array.Resize(ref positions, Mathf.Max(0, value)); } }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < positions.Length) positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
        public void SetPositions(Vector3[] newPositions) { for (int i = 0; i < newPositions.Length && i < positions.Length; i++) positions[i] = newPositions[i]; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer
    {
        public float velocityScale { get; set; }
    }
}
