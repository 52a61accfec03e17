// Stand-in for the Exploder asset: a fragment pool of plain GameObjects (MeshFilter, MeshRenderer,
// BoxCollider, Rigidbody) and a mesh cutter that splits a mesh's triangles by the side of the plane
// their centre lies on (no clipping, no cap faces).
using System.Collections.Generic;
using UnityEngine;

namespace Exploder
{
    public enum DeactivateOptions { None }
    public enum FadeoutOptions { None }

    public static class ExploderUtils
    {
        public static void SetVisible(GameObject obj, bool status)
        {
            foreach (var r in obj.GetComponentsInChildren<Renderer>()) r.enabled = status;
        }
    }

    public class Fragment : MonoBehaviour
    {
        public MeshFilter meshFilter;
        public MeshRenderer meshRenderer;
        public BoxCollider boxCollider;
        public Rigidbody rigidBody;

        public bool visible
        {
            get => meshRenderer.enabled;
            set => meshRenderer.enabled = value;
        }

        public bool IsActive => gameObject.activeSelf;
        public void Activate() { gameObject.SetActive(true); }
        public void Deactivate() { gameObject.SetActive(false); }
    }

    public class FragmentPool : MonoBehaviour
    {
        static FragmentPool instance;
        public List<Fragment> Pool = new List<Fragment>();

        public static FragmentPool Instance
        {
            get
            {
                if (instance == null) instance = new GameObject("FragmentRoot").AddComponent<FragmentPool>();
                return instance;
            }
        }

        public void Allocate(int poolSize, bool useMeshColliders)
        {
            Pool.RemoveAll(f => f == null);
            while (Pool.Count < poolSize)
            {
                var go = new GameObject("fragment");
                go.transform.parent = transform;
                var f = go.AddComponent<Fragment>();
                f.meshFilter = go.AddComponent<MeshFilter>();
                f.meshRenderer = go.AddComponent<MeshRenderer>();
                f.boxCollider = go.AddComponent<BoxCollider>();
                f.rigidBody = go.AddComponent<Rigidbody>();
                go.SetActive(false);
                Pool.Add(f);
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Exploder, where these options decide when and how used
        /// fragments fade out and are deactivated.
        /// </summary>
        public void SetDeactivateOptions(DeactivateOptions deactivate, FadeoutOptions fadeout, float timeout) { }

        // Inactive fragments first; when too few, the oldest active ones are taken back.
        public List<Fragment> GetAvailableFragments(int size)
        {
            Allocate(size, false);
            var list = Pool.FindAll(f => !f.IsActive);
            if (list.Count > size) list.RemoveRange(size, list.Count - size);
            foreach (var f in Pool)
            {
                if (list.Count >= size) break;
                if (f.IsActive) { f.Deactivate(); list.Add(f); }
            }
            return list;
        }
    }
}


namespace Exploder.MeshCutter.Math
{
    public class Plane
    {
        public Vector3 Normal;
        public float Distance;

        public Plane(Vector3 normal, Vector3 point)
        {
            Normal = normal.normalized;
            Distance = Vector3.Dot(Normal, point);
        }
    }
}

namespace Exploder.MeshCutter
{
    public struct CutterMesh
    {
        public Mesh mesh;
        public Vector3 centroid;
    }

    public class MeshCutter
    {
        public void Init(int trianglesNum, int verticesNum) { }

        // The plane is in world space; meshes is set to the two halves, or to null when the plane
        // leaves every triangle on one side. Returns the time taken (always 0 here).
        public float Cut(Mesh mesh, Transform meshTransform, Math.Plane plane, bool triangulateHoles, ref List<CutterMesh> meshes, Color crossSectionVertexColor, Vector4 crossUV)
        {
            Vector3 n = meshTransform.InverseTransformDirection(plane.Normal);
            Vector3 p = meshTransform.InverseTransformPoint(plane.Normal * plane.Distance);
            Vector3[] v = mesh.vertices;
            int[] t = mesh.triangles;
            var sides = new[] { new List<int>(), new List<int>() };
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 c = (v[t[i]] + v[t[i + 1]] + v[t[i + 2]]) / 3f;
                var side = sides[Vector3.Dot(n, c - p) >= 0f ? 0 : 1];
                side.Add(t[i]); side.Add(t[i + 1]); side.Add(t[i + 2]);
            }
            if (sides[0].Count == 0 || sides[1].Count == 0) { meshes = null; return 0f; }
            meshes = new List<CutterMesh>();
            foreach (var tris in sides)
            {
                var part = new Mesh { name = mesh.name };
                // Both halves get the whole source vertex array in this stub, unlike Exploder's
                // cutter, which builds each half from its own clipped vertices.
                part.vertices = v;
                part.triangles = tris.ToArray();
                part.RecalculateBounds();
                Vector3 sum = Vector3.zero;
                foreach (int idx in tris) sum += v[idx];
                meshes.Add(new CutterMesh { mesh = part, centroid = sum / tris.Count });
            }
            return 0f;
        }
    }
}
