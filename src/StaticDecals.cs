/*
 * Builds bullet-hole style decals on environment meshes through one shared DS_Decals instance and
 * its DecalsMesh. Start instantiates the prefab, builds the mesh and cutter, and groups UV
 * rectangles by material name, and it must run before either spawn method. Each spawn projects
 * onto every nearby collider that has a usable mesh, picking a random UV variant for the material.
 * Projectors are tracked in a static list so the oldest can be dropped once the count reaches the
 * limit.
 */
using System.Collections.Generic;
using Edelweiss.DecalSystem;
using UnityEngine;
using UnityEngine.Rendering;

[AddComponentMenu("SUPERHOT/Other/Static Decal Manager")]
public class StaticDecals : MonoBehaviour
{
	/// <summary>
	/// Projectors are kept oldest first, in spawn order, so index 0 is the one evicted.
	/// </summary>
	private static List<DecalProjector> decalProjectors = new List<DecalProjector>();
	public GameObject decalsPrefab;
	private static DS_Decals decals;
	/// <summary>
	/// This is the default projector box size. SpawnDetalInFront multiplies it by its scale
	/// argument.
	/// </summary>
	private static readonly Vector3 decalScale = new Vector3(0.2f, 2f, 0.2f);
	private const float decalProjectorLimit = 1000f;
	private static DecalsMesh decalsMesh;
	private static DecalsMeshCutter decalsMeshCutter;
	/// <summary>
	/// Maps a material name to the indices of its UV rectangles in decals.uvRectangles.
	/// </summary>
	private static Dictionary<string, List<int>> materialTable = new Dictionary<string, List<int>>();
	private const float decalProjectorOffset = 0.2f;
	private const float cullingAngle = 90f;
	private const float meshOffset = 0.001f;
	private static int decalIndex = 0;

	private void Start()
	{
		GameObject gameObject = Object.Instantiate(decalsPrefab);
		if (gameObject != null)
		{
			decals = gameObject.GetComponentInChildren<DS_Decals>();
		}
		// If this check fails, decalsMesh stays unset, and the spawn methods rely on it.
		if (decals == null)
		{
			Debug.LogError("The 'decalsPrefab' does not contain a 'DS_Decals' instance!");
			return;
		}
		decalsMesh = new DecalsMesh(decals);
		decalsMeshCutter = new DecalsMeshCutter();
		PrepareMaterialTable();
	}

	private static void PrepareMaterialTable()
	{
		for (int i = 0; i < decals.uvRectangles.Length; i++)
		{
			// The last character of each rectangle name is dropped, so for example "Metal1" and
			// "Metal2" both fall under the key "Metal" as two variants.
			string key = decals.uvRectangles[i].name.Substring(0, decals.uvRectangles[i].name.Length - 1);
			if (!materialTable.ContainsKey(key))
			{
				List<int> list = new List<int> { i };
				materialTable.Add(key, list);
			}
			else
			{
				materialTable[key].Add(i);
			}
		}
	}

	public static void SpawnRemoteDecal(string materialName, Vector3 point, Vector3 normal, Vector3 wallNormal)
	{
		SpawnRemoteDecal(materialName, point, normal, wallNormal, decalScale);
	}

	public static void SpawnRemoteDecal(string materialName, Vector3 point, Vector3 normal, Vector3 wallNormal, Vector3 scale, float radius = 0.5f)
	{
		// At most one old projector is removed per call, before any new ones are added.
		if (decalProjectors.Count >= decalProjectorLimit)
		{
			DecalProjector decalProjector = decalProjectors[0];
			decalProjectors.RemoveAt(0);
			decalsMesh.RemoveProjector(decalProjector);
		}
		// Only colliders on the Environment and ShootThroughEnvironment layers within radius of
		// the hit point receive the decal.
		Collider[] array = Physics.OverlapSphere(point, radius, 1 << LayerMask.NameToLayer("Environment") | 1 << LayerMask.NameToLayer("ShootThroughEnvironment"));
		for (int i = 0; i < array.Length; i++)
		{
			// The projector is pulled back from the point along (wallNormal - normal) by 0.2, and
			// it faces that same direction, so the point falls inside its box.
			Vector3 pos = point - (wallNormal - normal) * decalProjectorOffset;
			Quaternion quaternion = ProjectorRotationUtility.ProjectorRotation(wallNormal - normal, Vector3.up);
			MeshCollider component = array[i].GetComponent<MeshCollider>();
			MeshFilter component2 = array[i].GetComponent<MeshFilter>();
			if (!(component != null) && !(component2 != null))
			{
				continue;
			}
			// A MeshCollider's mesh is preferred over a MeshFilter's.
			Mesh mesh = ((!(component != null)) ? component2.sharedMesh : component.sharedMesh);
			if (!(mesh != null))
			{
				continue;
			}
			// An unknown material name falls back to UV rectangle 0. Otherwise one of that
			// material's variants is picked at random, and the pick is made separately for each
			// collider.
			decalIndex = ((!materialTable.ContainsKey(materialName)) ? 0 : materialTable[materialName][Random.Range(0, materialTable[materialName].Count)]);
			DecalProjector decalProjector2 = new DecalProjector(pos, quaternion, scale, cullingAngle, meshOffset, decalIndex, decalIndex);
			decalProjectors.Add(decalProjector2);
			decalsMesh.AddProjector(decalProjector2);
			Matrix4x4 worldToLocalMatrix = array[i].transform.worldToLocalMatrix;
			Matrix4x4 localToWorldMatrix = array[i].transform.localToWorldMatrix;
			// The steps run in this order: add the collider's mesh in its own space, cut it to the
			// projector planes, offset the vertices by meshOffset, then push the result to the
			// renderer.
			decalsMesh.Add(mesh, worldToLocalMatrix, localToWorldMatrix);
			decalsMeshCutter.CutDecalsPlanes(decalsMesh);
			decalsMesh.OffsetActiveProjectorVertices();
			decals.UpdateDecalsMeshes(decalsMesh);
		}
	}

	/// <summary>
	/// Casts from the screen centre of the main camera up to range against Environment only. It
	/// returns false with no change on a miss, and otherwise places decals the same way as
	/// SpawnRemoteDecal.
	/// </summary>
	public static bool SpawnDetalInFront(string materialName, float range = 3f, float scale = 1f, float radius = 0.5f)
	{
		Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, range, 1 << LayerMask.NameToLayer("Environment")))
		{
			if (decalProjectors.Count >= decalProjectorLimit)
			{
				DecalProjector decalProjector = decalProjectors[0];
				decalProjectors.RemoveAt(0);
				decalsMesh.RemoveProjector(decalProjector);
			}
			Collider[] array = Physics.OverlapSphere(hitInfo.point, radius, 1 << LayerMask.NameToLayer("Environment"));
			for (int i = 0; i < array.Length; i++)
			{
				// The projector sits 0.2 back along the view ray and is oriented by the camera's
				// forward, not by the surface normal.
				Vector3 pos = hitInfo.point - decalProjectorOffset * ray.direction.normalized;
				Quaternion quaternion = ProjectorRotationUtility.ProjectorRotation(Camera.main.transform.forward, Vector3.up);
				MeshCollider component = array[i].GetComponent<MeshCollider>();
				MeshFilter component2 = array[i].GetComponent<MeshFilter>();
				if (!(component != null) && !(component2 != null))
				{
					continue;
				}
				Mesh mesh = ((!(component != null)) ? component2.sharedMesh : component.sharedMesh);
				if (!(mesh != null))
				{
					continue;
				}
				decalIndex = ((!materialTable.ContainsKey(materialName)) ? 0 : materialTable[materialName][Random.Range(0, materialTable[materialName].Count)]);
				DecalProjector decalProjector2 = new DecalProjector(pos, quaternion, decalScale * scale, cullingAngle, meshOffset, decalIndex, decalIndex);
				decalProjectors.Add(decalProjector2);
				decalsMesh.AddProjector(decalProjector2);
				Matrix4x4 worldToLocalMatrix = array[i].transform.worldToLocalMatrix;
				Matrix4x4 localToWorldMatrix = array[i].transform.localToWorldMatrix;
				decalsMesh.Add(mesh, worldToLocalMatrix, localToWorldMatrix);
				decalsMeshCutter.CutDecalsPlanes(decalsMesh);
				decalsMesh.OffsetActiveProjectorVertices();
				decals.UpdateDecalsMeshes(decalsMesh);
			}
			return true;
		}
		return false;
	}
}
