/*
 * Cuts a GameObject's meshes with one plane using Exploder's MeshCutter and turns each resulting
 * piece into a pooled Fragment. Every Slice overload ends in the full one. That method gathers
 * mesh data from child MeshRenderers and baked SkinnedMeshRenderers, cuts each part once, then
 * copies the pieces' meshes, materials and transforms onto fragments from FragmentPool and hides
 * the target. The cutter, the initialized flag and requestedFragments are static and shared. Init
 * builds the cutter and allocates the pool once, and Reset clears the flag so the next Init does
 * it again.
 */
using Exploder.MeshCutter;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Exploder;

public class Cutinator : MonoBehaviour {
    /// <summary>
    /// Guard read by Init. Because it is static it stays true across instances, and only Reset sets
    /// it back to false.
    /// </summary>
    public static bool initialized = false;
    static Exploder.MeshCutter.MeshCutter cutter;
    /// <summary>
    /// Counts how often a slice target was itself a pooled fragment that got deactivated; the shown
    /// code only increments it.
    /// </summary>
    public static int requestedFragments = 0;

    /// <summary>
    /// Calling Reset before Init forces a fresh cutter and pool allocation for each new component,
    /// even when an earlier one already set the static flag.
    /// </summary>
    private void Awake()
    {
        Reset();
        Init();
    }

    //__________________________________________________________________________________________

    static List<MeshData> GetMeshData(GameObject obj)
    {
        // Renderers and filters are paired by index below, so this expects every MeshRenderer
        // under obj to sit on an object with a MeshFilter, found in the same order.
        MeshRenderer[] meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();
        MeshFilter[] meshFilters = obj.GetComponentsInChildren<MeshFilter>();
        List<MeshData> meshDatas = new List<MeshData>(meshRenderers.Length);
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            // Parts without a mesh produce no entry, so meshDatas can be shorter than the renderer
            // array, or empty.
            if (meshFilters[i].sharedMesh == null)
                continue;

            // The centroid stored here is the world-space bounds center; Slice converts it to the
            // part's local space.
            meshDatas.Add(new MeshData
            {
                sharedMesh = meshFilters[i].sharedMesh,
                sharedMaterial = meshRenderers[i].sharedMaterial,
                gameObject = meshRenderers[i].gameObject,
                centroid = meshRenderers[i].bounds.center,
                parentObject = obj,
            });
        }

        {
            SkinnedMeshRenderer[] skMeshRenderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < skMeshRenderers.Length; i++)
            {
                // Each skinned renderer's current pose is baked into a new Mesh. It goes on a
                // hidden "BakeSkin" object placed at the root's position and rotation, so it can
                // be cut like a static mesh.
                Mesh bakedMesh = new Mesh();
                skMeshRenderers[i].BakeMesh(bakedMesh);
                GameObject bakedObject = new GameObject("BakeSkin");
                MeshFilter mf = bakedObject.AddComponent<MeshFilter>();
                mf.sharedMesh = bakedMesh;
                MeshRenderer mr = bakedObject.AddComponent<MeshRenderer>();
                mr.sharedMaterial = skMeshRenderers[i].sharedMaterial;
                bakedObject.transform.position = obj.transform.position;
                bakedObject.transform.rotation = obj.transform.rotation;
                ExploderUtils.SetVisible(bakedObject, false);

                // Setting skinnedBakeOriginal is what marks this entry as temporary for
                // DestroyBaked, and parentObject points at the baked object rather than obj.
                meshDatas.Add(new MeshData
                {
                    sharedMesh = bakedMesh,
                    sharedMaterial = mr.sharedMaterial,
                    gameObject = bakedObject,
                    centroid = mr.bounds.center,
                    parentObject = bakedObject,
                    skinnedBakeOriginal = obj,
                });
            }
            return meshDatas;
        }
    }

    /// <summary>
    /// Destroys only the baked meshes and objects made in GetMeshData; entries from ordinary
    /// MeshFilters keep their shared meshes untouched.
    /// </summary>
    private static void DestroyBaked(List<MeshData> meshDatas)
    {
        foreach (MeshData data in meshDatas)
        {
            if (data.skinnedBakeOriginal != null)
            {
                UnityEngine.Object.Destroy(data.sharedMesh);
                UnityEngine.Object.Destroy(data.gameObject);
            }
        }
    }

    /// <summary>
    /// The random vector from insideUnitSphere has a length between zero and one, and the next
    /// overload uses it as the plane normal.
    /// </summary>
    public static List<GameObject> Slice(GameObject target, float minimumSize = 0.4f, bool killparent = true)
    {
        return Slice(target, UnityEngine.Random.insideUnitSphere, minimumSize, killparent);
    }

    /// <summary>
    /// customSlicePlaneTangent is passed on as the plane normal, and the plane goes through the
    /// target's transform position.
    /// </summary>
    public static List<GameObject> Slice(GameObject target, Vector3 customSlicePlaneTangent, float minimumSize = 0.4f, bool killparent = true)
    {
        return Slice(target, target.transform.position, customSlicePlaneTangent, minimumSize, killparent);
    }

    //slicing mechanism
    public static List<GameObject> Slice(GameObject target, Vector3 slicePosition, Vector3 sliceNormal, float minimumSize = 0.4f, bool killparent = true, bool createMeshCollider = false)
    {

        // Init runs here too, so slicing works even if no Cutinator component has awakened yet.
        Init();

        //get all the mesh data of the sub components of this game object
        List<MeshData> meshDatas = GetMeshData(target);


        int metaCount = meshDatas.Count;
        //Convert to CutMeshes
        List<CutMesh> currentLevel = new List<CutMesh>();

        List<CutMesh> nextLevel = new List<CutMesh>();
        List<GameObject> finalFrags = new List<GameObject>();
        //create the base mesh from the gameobject that will be cut
        for (int i = 0; i < metaCount; i++)
        {
            Vector3 centroid_WS = meshDatas[i].centroid;
            float distance = 0;
            // Each part becomes a level-0 CutMesh that snapshots its transform data and any
            // Rigidbody on the part's object.
            currentLevel.Add(new CutMesh
            {
                mesh = meshDatas[i].sharedMesh,
                material = meshDatas[i].sharedMaterial,
                centroid = meshDatas[i].gameObject.transform.InverseTransformPoint(centroid_WS),
                vertices = meshDatas[i].sharedMesh.vertexCount,
                transform = meshDatas[i].gameObject.transform,
                parent = meshDatas[i].gameObject.transform.parent,
                position = meshDatas[i].gameObject.transform.position,
                rotation = meshDatas[i].gameObject.transform.rotation,
                localScale = meshDatas[i].gameObject.transform.localScale,
                rigidbody = meshDatas[i].gameObject.GetComponent<Rigidbody>(),
                distance = distance,
                level = 0,
                original = meshDatas[i].parentObject,
                skinnedOriginal = meshDatas[i].skinnedBakeOriginal,
            });
        }


        //Start the cutting
        Exploder.MeshCutter.Math.Plane plane = new Exploder.MeshCutter.Math.Plane(sliceNormal, slicePosition);
        // The same list is handed to every Cut call by ref. After each cut its contents are
        // appended to nextLevel as pieces of the current part.
        List<CutterMesh> output = new List<CutterMesh>();

        foreach (CutMesh current in currentLevel)
        {
            // Part size is the mesh bounds scaled only by the part's own localScale. For bounds of
            // 1 by 0.3 by 2 at scale 1, the smallest side is 0.3, below the default 0.4, so that
            // part is left uncut.
            Vector3 scale = new Vector3(current.mesh.bounds.size.x * current.transform.localScale.x, current.mesh.bounds.size.y * current.transform.localScale.y, current.mesh.bounds.size.z * current.transform.localScale.z);

            if (Mathf.Min(new float[] { scale.x, scale.y, scale.z }) < minimumSize)
            {
                continue;
            }
            // Cuts with each part's own transform. The red color and the unit vector
            // are passed to the cut faces.
            cutter.Cut(current.mesh, current.transform, plane, true, ref output, new Color(1.0f, 0.0f, 0.0f), new Vector4(0.0f, 0.0f, 1.0f, 1.0f));
            // A null output stops the whole slice: baked objects are cleaned up and an empty list
            // is returned, with the target left active.
            if (output != null)
            {
                foreach (CutterMesh output_mesh in output)
                {
                    nextLevel.Add(new CutMesh
                    {
                        mesh = output_mesh.mesh,
                        centroid = output_mesh.centroid,
                        material = current.material,
                        vertices = current.vertices,
                        transform = current.transform,
                        distance = current.distance,
                        level = current.level,
                        fragments = current.fragments,
                        original = current.original,
                        skinnedOriginal = current.skinnedOriginal,
                        parent = current.transform.parent,
                        position = current.transform.position,
                        rotation = current.transform.rotation,
                        localScale = current.transform.localScale
                    });
                }
            }
            else
            {
                DestroyBaked(meshDatas);
                return finalFrags;
            }
        }


        //if no hit return
        if (nextLevel.Count == 0)
        {
            DestroyBaked(meshDatas);
            return finalFrags;
        }

        {
            // Checks whether the target is itself a fragment from the pool. If so, it is
            // deactivated here rather than hidden with SetActive below.
            Fragment targetFragment = FragmentPool.Instance.Pool.Any((Fragment fragment) => { return fragment.gameObject == target; }) ? FragmentPool.Instance.Pool.First((Fragment fragment) => { return fragment.gameObject == target; }) : null;
            if (targetFragment != null)
            {
                targetFragment.Deactivate();
                requestedFragments++;
            }

            // One pooled fragment is requested per piece, and the loop indexes the returned list
            // by piece index.
            List<Fragment> availableFragments = FragmentPool.Instance.GetAvailableFragments(nextLevel.Count);
            for (int i = 0; i < nextLevel.Count; i++)
            {
                Fragment fragment = availableFragments[i];
                CutMesh mesh = nextLevel[i];
                // Unity's object-to-bool conversion makes this true when the source object is null
                // or destroyed; such a piece is skipped and its fragment left unconfigured.
                if (mesh.original == false)
                    continue;

                fragment.meshFilter.sharedMesh = mesh.mesh;
                fragment.meshRenderer.sharedMaterial = mesh.material;
                mesh.mesh.RecalculateBounds();

                // Parenting to the part's parent first lets the snapshot localScale apply in that
                // space while position and rotation are set in world space. Detaching and
                // restoring the fragment's own parent then keeps that world placement.
                Transform currentParent = fragment.transform.parent;
                fragment.transform.parent = mesh.parent; // to move it independently
                fragment.transform.position = mesh.position; // and update position and rotation (local pos, rot, scale will follow)
                fragment.transform.rotation = mesh.rotation;
                fragment.transform.localScale = mesh.localScale;
                fragment.transform.parent = null; // ...and move it back to original parent
                fragment.transform.parent = currentParent;
                fragment.visible = true;
                fragment.tag = "Exploder";
                // The box collider sits on the piece's bounds center at half the bounds size, so
                // bounds of 2 by 1 by 4 give a 1 by 0.5 by 2 box.
                fragment.boxCollider.center = mesh.mesh.bounds.center;
                float newSizeMult = 0.5f;
                fragment.boxCollider.size = new Vector3(mesh.mesh.bounds.size.x * newSizeMult, mesh.mesh.bounds.size.y * newSizeMult, mesh.mesh.bounds.size.z * newSizeMult);

                fragment.gameObject.layer = LayerMask.NameToLayer("Debris");
                Rigidbody rigidBody = fragment.rigidBody;
                if (mesh.rigidbody != null)
                {
                    rigidBody.velocity = mesh.rigidbody.velocity;
                    rigidBody.angularVelocity = mesh.rigidbody.angularVelocity;
                    rigidBody.mass = mesh.rigidbody.mass / 2f;
                }
                else
                {
                    // Without a source Rigidbody the fragment starts at rest with a mass of 1.
                    rigidBody.velocity = Vector3.zero;
                    rigidBody.angularVelocity = Vector3.zero;
                    rigidBody.mass = 1;
                }

                fragment.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Discrete;
                fragment.Activate();

                finalFrags.Add(fragment.gameObject);
            }
            // The target is hidden only when killparent is set and it was not a pooled fragment,
            // since pooled targets were already deactivated above.
            if (killparent && targetFragment == null)
                target.SetActive(false);
        }
        // The baked skin objects are no longer needed once the cut pieces live on fragments.
        DestroyBaked(meshDatas);
        return finalFrags;
    }

    /// <summary>
    /// Only clears the flag; the existing cutter stays until the next Init replaces it.
    /// </summary>
    public static void Reset()
    {
        initialized = false;
    }

    /// <summary>
    /// The body runs once per Reset. It creates the MeshCutter, asks the pool to allocate 30
    /// fragments and sets its deactivate and fadeout options to None.
    /// </summary>
    public static void Init()
    {
        if (initialized == false)
        {
            cutter = new Exploder.MeshCutter.MeshCutter();
            cutter.Init(1024, 1024);
            FragmentPool.Instance.Allocate(30, false);
            FragmentPool.Instance.SetDeactivateOptions(DeactivateOptions.None, FadeoutOptions.None, 5f);

            initialized = true;
        }
    }

    //stores following data from meshes after they're split
    private struct CutMesh
    {
        public Mesh mesh;
        public Material material;
        public Transform transform;
        public Transform parent;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale;
        public GameObject original;
        public Rigidbody rigidbody;
        public Vector3 centroid;
        public float distance;
        public int vertices;
        public int level;
        public int fragments;
        public GameObject skinnedOriginal;
    }

    /// <summary>
    /// Gathered per mesh part. parentObject is the sliced root for plain meshes and the baked
    /// object for skinned ones, and skinnedBakeOriginal is set only for baked entries.
    /// </summary>
    private struct MeshData
    {
        public Mesh sharedMesh;
        public Material sharedMaterial;
        public GameObject gameObject;

        public GameObject parentObject;
        public GameObject skinnedBakeOriginal;
        public Vector3 centroid;
    }

}
