/*
 * Projects decals onto the mesh of whatever object a collision hit, using the Edelweiss decal
 * system. Start instantiates the prefab, parents its DS_Decals here, and groups UV rectangle
 * indices by name. SpawnDecal adds a randomly rotated projector for a random rectangle of the
 * requested group and rebuilds the decal mesh. It keeps at most 100 projectors, dropping the
 * oldest first.
 */
using Edelweiss.DecalSystem;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("SUPERHOT/Other/Dynamic Decal System")]
public class DynamicDecals : MonoBehaviour {

    public GameObject decalsPrefab;
    DS_Decals decals;

    private const float decalProjectorLimit = 100;
    DecalsMesh decalsMesh;
    DecalsMeshCutter decalsMeshCutter;
    List<DecalProjector> decalProjectors = new List<DecalProjector>();

    private const float decalProjectorOffset = 0.5f;
    private readonly Vector3 decalScale = new Vector3(0.2f, 2, 0.2f);
    private const float cullingAngle = 90f;
    private const float meshOffset = 0.001f;

    int decalIndex;
    Dictionary<string, List<int>> materialTable = new Dictionary<string, List<int>>();

    void Start()
    {
        GameObject d = Instantiate(decalsPrefab);
        if (d != null)
        {
            decals = d.GetComponentInChildren<DS_Decals>();
            decals.transform.parent = this.transform;
            decals.transform.localPosition = Vector3.zero;
            decals.transform.localScale = Vector3.one;
        }

        if (decals == null)
        {
            Debug.LogError("The " + transform.parent.name + " does not contain a 'DS_Decals' instance!");
        }
        else
        {
            decalsMesh = new DecalsMesh(decals);
            decalsMeshCutter = new DecalsMeshCutter();
        }

        PrepareMaterialTable();
    }

    void PrepareMaterialTable()
    {
        for (int materialIndex = 0; materialIndex < decals.uvRectangles.Length; materialIndex++)
        {
            // The key drops the last character of each rectangle name, so names such as rock1 and
            // rock2 share the key rock and become random alternatives for one material.
            var key = decals.uvRectangles[materialIndex].name.Substring(0, decals.uvRectangles[materialIndex].name.Length - 1);

            if (!materialTable.ContainsKey(key))
            {
                List<int> list = new List<int>();
                list.Add(materialIndex);
                materialTable.Add(key, list);
            }
            else
            {
                materialTable[key].Add(materialIndex);
            }
        }
    }
    
    public void SpawnDecal(string materialName, Collision collision, ContactPoint contact, Vector3 normal)
    {
        DecalProjector projector;
        // remove oldest projector if reached limit
        if (decalProjectors.Count >= decalProjectorLimit)
        {
            // Projectors are appended in spawn order, so index 0 is the oldest.
            projector = decalProjectors[0];
            decalProjectors.RemoveAt(0);
            decalsMesh.RemoveProjector(projector);
        }

        // The projector is moved back by 0.5 times the difference between the supplied normal and
        // the contact normal; when the two match, it sits exactly at the contact point.
        var placementPos = contact.point - (normal - contact.normal) * decalProjectorOffset;
        var projectorRotation = ProjectorRotationUtility.ProjectorRotation(normal - contact.normal, Vector3.up);
        // A random yaw between 0 and 360 degrees varies each decal's orientation.
        Quaternion randomRotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360f), 0);
        projectorRotation *= randomRotation;
        MeshCollider meshCollider = collision.gameObject.GetComponent<MeshCollider>();
        MeshFilter meshFilter = collision.gameObject.GetComponent<MeshFilter>();

        if (meshCollider != null || meshFilter != null)
        {
            // The MeshCollider's mesh takes priority over the MeshFilter's when both exist.
            Mesh mesh = meshCollider != null ? meshCollider.sharedMesh : meshFilter.sharedMesh;
            if (mesh != null)
            {
                // An unknown material name falls back to UV rectangle 0; a known one picks
                // uniformly among its indices.
                decalIndex = materialTable.ContainsKey(materialName) ? materialTable[materialName][UnityEngine.Random.Range(0, materialTable[materialName].Count)] : 0;

                projector = new DecalProjector(placementPos, projectorRotation, decalScale, cullingAngle, meshOffset, decalIndex, decalIndex);
                decalProjectors.Add(projector);
                decalsMesh.AddProjector(projector);
                Matrix4x4 worldToLocal = collision.gameObject.transform.worldToLocalMatrix;
                Matrix4x4 localToWorld = collision.gameObject.transform.localToWorldMatrix;
                // The hit mesh is added with its object's transform matrices, then cut against the
                // projectors' planes. Vertices are offset and the result is pushed to the
                // renderers, each step using the previous one's output.
                decalsMesh.Add(mesh, worldToLocal, localToWorld);
                decalsMeshCutter.CutDecalsPlanes(decalsMesh);
                decalsMesh.OffsetActiveProjectorVertices();
                decals.UpdateDecalsMeshes(decalsMesh);
            }
        }
    }
    
    public void Disable()
    {
        // Only the first decal mesh renderer is hidden; the projectors and mesh data are kept.
        decals.DecalsMeshRenderers[0].GetComponent<Renderer>().enabled = false;
    }
}
