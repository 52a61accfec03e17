using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cuttable part of an enemy body: the skinned mesh on this object and the ragdoll bones in
/// RigidBodies that carry it. RemoveBodyPart takes the part off the body in one of the CutMode ways.
/// </summary>
public class BodyPartMeshCutter : MonoBehaviour
{
	/// <summary>
	/// None and Cut sever the part at its bones, so it falls away whole. Shatter, Method5A2 and
	/// Method5B2 break its mesh into 8, 2 and 4 loose pieces, Spawn into one. BreakArmor only
	/// takes the armor off.
	/// </summary>
	public enum CutMode
	{
		None,
		Shatter,
		Cut,
		Spawn,
		BreakArmor,
		Method5A2,
		Method5B2
	}

	public BodyMeshCutter.BodyPart PartId;

	/// <summary>
	/// The part's bones; the first is the one that joins it to the rest of the body.
	/// </summary>
	public List<Rigidbody> RigidBodies = new List<Rigidbody>();

	[HideInInspector]
	public BodyMeshCutter Parent;

	[HideInInspector]
	public bool IsArmored;

	/// <summary>
	/// A replacement head on this part; it goes wherever the part goes.
	/// </summary>
	[HideInInspector]
	public CustomEnemyHead CustomEnemyHead;

	private bool severed;

	private bool broken;

	public bool IsCutOff()
	{
		return this.severed || this.broken;
	}

	/// <summary>
	/// Returns the loose pieces with their Rigidbodies, or for None and Cut this part's own object.
	/// A part that is already gone gives an empty list. When a part breaks, detachChildParts lets
	/// the parts hanging from it (the shin of a thigh, say) fall away whole; spawnParticles spawns
	/// the body's Particles; extraForce adds to the body's ExplosionForce.
	/// </summary>
	public List<GameObject> RemoveBodyPart(CutMode mode, bool detachChildParts = true, bool spawnParticles = true, float extraForce = 0f)
	{
		List<GameObject> pieces = new List<GameObject>();
		if (mode == CutMode.BreakArmor)
		{
			if (this.IsArmored)
			{
				this.IsArmored = false;
				if (spawnParticles)
				{
					this.SpawnParticles();
				}
			}
			return pieces;
		}
		bool sever = mode == CutMode.None || mode == CutMode.Cut;
		if (this.broken || (sever && this.severed))
		{
			return pieces;
		}
		if (spawnParticles)
		{
			this.SpawnParticles();
		}
		if (sever)
		{
			this.Sever();
			pieces.Add(base.gameObject);
			return pieces;
		}
		this.broken = true;
		if (detachChildParts)
		{
			List<BodyPartMeshCutter> children = this.Parent.bodyPartMeshCutters.FindAll(p => p != this && !p.IsCutOff() && p.GetParentPart() == this);
			for (int i = 0; i < children.Count; i++)
			{
				children[i].RemoveBodyPart(CutMode.None, true, false);
			}
		}
		int splits = mode == CutMode.Shatter ? 3 : (mode == CutMode.Method5B2 ? 2 : (mode == CutMode.Method5A2 ? 1 : 0));
		// Shards fly out from the part; a part spawned whole flies away from the body's middle.
		Vector3 pushCentre = mode == CutMode.Spawn ? this.Parent.transform.position + Vector3.up : this.RigidBodies[0].position;
		float force = this.Parent.ExplosionForce + extraForce;
		Renderer ownRenderer = base.GetComponent<Renderer>();
		this.AddPieces(ownRenderer, splits, pushCentre, force, pieces);
		ownRenderer.enabled = false;
		if (this.CustomEnemyHead != null)
		{
			this.AddPieces(this.CustomEnemyHead.Renderer.Renderer, splits, pushCentre, force, pieces);
			this.CustomEnemyHead.Renderer.enabled = false;
			foreach (Collider collider in this.CustomEnemyHead.GetComponentsInChildren<Collider>())
			{
				collider.enabled = false;
			}
		}
		// Nothing can hit a part that is no longer there.
		for (int i = 0; i < this.RigidBodies.Count; i++)
		{
			foreach (Collider collider in this.RigidBodies[i].GetComponents<Collider>())
			{
				collider.enabled = false;
			}
		}
		return pieces;
	}

	/// <summary>
	/// Starts the glowing fade of the part's mesh, after which the mesh object is switched off.
	/// </summary>
	public void SetHDRAnimPhase()
	{
		AnimHDRPhase.AddAnimHDRPhaseComponent(base.gameObject);
	}

	/// <summary>
	/// The part whose bones this part's first bone hangs from, or null for the root part.
	/// </summary>
	private BodyPartMeshCutter GetParentPart()
	{
		for (Transform t = this.RigidBodies[0].transform.parent; t != null; t = t.parent)
		{
			BodyPartMeshCutter part = this.Parent.bodyPartMeshCutters.Find(p => p.RigidBodies.Exists(r => r.transform == t));
			if (part != null)
			{
				return part;
			}
		}
		return null;
	}

	/// <summary>
	/// The joint to the parent bone goes and the bones move to the debris folder as a free body,
	/// taking the parts below along; the skinned mesh keeps drawing on them.
	/// </summary>
	private void Sever()
	{
		this.severed = true;
		Transform root = this.RigidBodies[0].transform;
		foreach (Joint joint in root.GetComponents<Joint>())
		{
			UnityEngine.Object.Destroy(joint);
		}
		root.SetParent(Folders.Debris);
		for (int i = 0; i < this.RigidBodies.Count; i++)
		{
			this.RigidBodies[i].isKinematic = false;
		}
	}

	private void SpawnParticles()
	{
		if (this.Parent.Particles != null)
		{
			StaticParticles.InstantiateParticles(this.Parent.Particles, this.RigidBodies[0].position, this.RigidBodies[0].rotation);
		}
	}

	/// <summary>
	/// Splits the source's mesh by the sides of its centre along its longest axes (splits of them)
	/// and makes each group of triangles a debris object that fades away. A skinned mesh is placed
	/// around the part's first bone, where it is drawn; any other renderer where it stands.
	/// </summary>
	private void AddPieces(Renderer source, int splits, Vector3 pushCentre, float force, List<GameObject> pieces)
	{
		SkinnedMeshRenderer skinned = source as SkinnedMeshRenderer;
		Mesh mesh;
		if (skinned != null)
		{
			mesh = new Mesh();
			skinned.BakeMesh(mesh);
		}
		else
		{
			mesh = source.GetComponent<MeshFilter>().sharedMesh;
		}
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		Bounds bounds = mesh.bounds;
		Transform sourceTransform = source.transform;
		Vector3 anchor = skinned != null ? this.RigidBodies[0].position : sourceTransform.TransformPoint(bounds.center);
		int[] axes = new int[] { 0, 1, 2 };
		Array.Sort(axes, (a, b) => bounds.size[b].CompareTo(bounds.size[a]));

		Dictionary<int, List<int>> groups = new Dictionary<int, List<int>>();
		for (int i = 0; i + 2 < triangles.Length; i += 3)
		{
			Vector3 centre = (vertices[triangles[i]] + vertices[triangles[i + 1]] + vertices[triangles[i + 2]]) / 3f;
			int key = 0;
			for (int a = 0; a < splits; a++)
			{
				if (centre[axes[a]] > bounds.center[axes[a]])
				{
					key |= 1 << a;
				}
			}
			List<int> group;
			if (!groups.TryGetValue(key, out group))
			{
				groups[key] = group = new List<int>();
			}
			group.Add(triangles[i]);
			group.Add(triangles[i + 1]);
			group.Add(triangles[i + 2]);
		}

		foreach (List<int> group in groups.Values)
		{
			Dictionary<int, int> remap = new Dictionary<int, int>();
			List<Vector3> local = new List<Vector3>();
			Vector3 sum = Vector3.zero;
			for (int i = 0; i < group.Count; i++)
			{
				if (!remap.ContainsKey(group[i]))
				{
					remap[group[i]] = local.Count;
					local.Add(vertices[group[i]]);
					sum += vertices[group[i]];
				}
			}
			Vector3 pieceCentre = sum / local.Count;
			for (int i = 0; i < local.Count; i++)
			{
				local[i] -= pieceCentre;
			}
			Mesh pieceMesh = new Mesh();
			pieceMesh.name = mesh.name;
			pieceMesh.vertices = local.ToArray();
			pieceMesh.triangles = group.ConvertAll(index => remap[index]).ToArray();

			GameObject piece = new GameObject(base.name + " piece");
			piece.layer = LayerMask.NameToLayer("Debris");
			piece.transform.position = anchor + sourceTransform.rotation * Vector3.Scale(sourceTransform.lossyScale, pieceCentre - bounds.center);
			piece.transform.rotation = sourceTransform.rotation;
			piece.transform.localScale = sourceTransform.lossyScale;
			piece.transform.SetParent(Folders.Debris);
			piece.AddComponent<MeshFilter>().sharedMesh = pieceMesh;
			piece.AddComponent<MeshRenderer>().sharedMaterial = source.sharedMaterial;
			BoxCollider box = piece.AddComponent<BoxCollider>();
			box.center = pieceMesh.bounds.center;
			box.size = pieceMesh.bounds.size;
			Rigidbody body = piece.AddComponent<Rigidbody>();
			body.mass = this.RigidBodies[0].mass / groups.Count;
			body.velocity = this.RigidBodies[0].velocity;
			body.AddForce((piece.transform.position - pushCentre).normalized * force, ForceMode.Impulse);
			AnimHDRPhase.AddAnimHDRPhaseComponent(piece, 0f, 2f, 0.125f, null).DestroyOnAnimEnd = true;
			pieces.Add(piece);
		}
		if (skinned != null)
		{
			UnityEngine.Object.Destroy(mesh);
		}
	}
}
