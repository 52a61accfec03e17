// Stand-in for Edelweiss' Decal System: projectors are kept on the DecalsMesh and handed to DS_Decals,
// which keeps one child renderer; no decal geometry is built.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    [System.Serializable]
    public class UVRectangle
    {
        public string name;
    }

    public class DecalProjector
    {
        /// <summary>
        /// Every argument is dropped in this stub, unlike Edelweiss' DecalProjector, which keeps
        /// the projector's position, rotation, scale, culling angle, mesh offset and UV rectangle
        /// indices.
        /// </summary>
        public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex) { }
    }

    public static class ProjectorRotationUtility
    {
        // A projector projects along its local -Y axis; upAxis picks the turn about that axis.
        public static Quaternion ProjectorRotation(Vector3 projectionDirection, Vector3 upAxis)
        {
            Vector3 up = -projectionDirection.normalized;
            Vector3 forward = Vector3.ProjectOnPlane(upAxis, up);
            if (forward.sqrMagnitude < 1e-8f) forward = Vector3.ProjectOnPlane(Vector3.forward, up);
            if (forward.sqrMagnitude < 1e-8f) forward = Vector3.ProjectOnPlane(Vector3.right, up);
            return Quaternion.LookRotation(forward, up);
        }
    }

    public class DecalsMesh
    {
        public readonly List<DecalProjector> Projectors = new List<DecalProjector>();
        public int AddedMeshes;

        public DecalsMesh(DS_Decals decals) { }

        public void AddProjector(DecalProjector projector) { Projectors.Add(projector); }
        public void RemoveProjector(DecalProjector projector) { Projectors.Remove(projector); }
        public void Add(Mesh mesh, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix) { AddedMeshes++; }
        public void OffsetActiveProjectorVertices() { }
    }

    public class DecalsMeshCutter
    {
        public void CutDecalsPlanes(DecalsMesh decalsMesh) { }
    }

    public class DecalsMeshRenderer : MonoBehaviour { }

    public class DS_Decals : MonoBehaviour
    {
        public UVRectangle[] uvRectangles = new UVRectangle[0];
        public List<DecalsMeshRenderer> DecalsMeshRenderers = new List<DecalsMeshRenderer>();
        public int projectorCount;

        public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
        {
            projectorCount = decalsMesh.Projectors.Count;
            if (DecalsMeshRenderers.Count > 0) return;
            var go = new GameObject("Decals Mesh Renderer");
            go.transform.SetParent(transform, false);
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            DecalsMeshRenderers.Add(go.AddComponent<DecalsMeshRenderer>());
        }
    }
}
