// Stand-in for the Unity engine's Mesh and MeshFilter: the mesh keeps its geometry, bounds are computed for real.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        internal MeshFilter owner;

        public Mesh() { }

        public Bounds bounds { get; set; }
        public int vertexCount { get { return verts.Length; } }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Accepts an array of any length, unlike Unity, which rejects normals whose count differs
        /// from vertexCount; uv is likewise unchecked here.
        /// </summary>
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value >= 0 && value < subMeshes.Count) subMeshes.RemoveRange(value, subMeshes.Count - value); }
        }
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (int[] s in subMeshes) all.AddRange(s); return all.ToArray(); }
            // Indices are not checked against vertexCount, unlike Unity, which rejects triangles
            // that refer to missing vertices.
            set { subMeshes = new List<int[]> { (int[])value.Clone() }; RecalculateBounds(); }
        }
        public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0];
            subMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(v);
            bounds = b;
        }

        internal void CopyTo(Mesh m)
        {
            m.verts = verts; m.norms = norms; m.uvs = uvs; // arrays are never changed in place
            m.subMeshes = new List<int[]>(subMeshes);
            m.bounds = bounds;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        public Mesh sharedMesh { get { return shared; } set { shared = value; } }
        // As in the engine, reading mesh gives this filter its own copy of the shared mesh, made once.
        public Mesh mesh
        {
            get
            {
                if (shared == null || shared.owner != this)
                {
                    Mesh m = new Mesh { owner = this };
                    if (shared != null) { shared.CopyTo(m); m.name = shared.name + " Instance"; }
                    shared = m;
                }
                return shared;
            }
            set { shared = value; }
        }
    }
}
