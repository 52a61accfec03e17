using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the cuttable parts of one enemy body and what they share when they come off: the push
/// given to their pieces, the body material and the particles.
/// </summary>
public class BodyMeshCutter : MonoBehaviour
{
	public enum BodyPart
	{
		Head,
		Torso,
		Hips,
		LeftShin,
		RightShin,
		LeftThigh,
		RightThigh,
		LeftForearm,
		RightForearm,
		LeftUpperArm,
		RightUpperArm
	}

	public List<BodyPartMeshCutter> bodyPartMeshCutters = new List<BodyPartMeshCutter>();

	/// <summary>
	/// Impulse that pushes each piece of a removed part away from where the part was.
	/// </summary>
	public float ExplosionForce = 1f;

	/// <summary>
	/// Material of the body and of its pieces; when set, Start puts it on every part.
	/// </summary>
	public Material BaseMaterial;

	/// <summary>
	/// Spawned where a part comes off or its armor breaks.
	/// </summary>
	public GameObject Particles;

	/// <summary>
	/// The parts are gathered here, so they exist as soon as the enemy is instantiated. A part
	/// whose RigidBodies were left empty takes the bones whose EvneTiaBodyPart points at it.
	/// </summary>
	private void Awake()
	{
		this.bodyPartMeshCutters = new List<BodyPartMeshCutter>(base.GetComponentsInChildren<BodyPartMeshCutter>(true));
		EvneTiaBodyPart[] bones = base.GetComponentsInChildren<EvneTiaBodyPart>(true);
		for (int i = 0; i < this.bodyPartMeshCutters.Count; i++)
		{
			BodyPartMeshCutter part = this.bodyPartMeshCutters[i];
			part.Parent = this;
			if (part.RigidBodies.Count == 0)
			{
				for (int j = 0; j < bones.Length; j++)
				{
					if (bones[j].BodyPartMeshCutter == part)
					{
						part.RigidBodies.Add(bones[j].GetComponent<Rigidbody>());
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs after the initer has picked the material (it sets BaseMaterial right after the spawn).
	/// </summary>
	private void Start()
	{
		if (this.BaseMaterial != null)
		{
			for (int i = 0; i < this.bodyPartMeshCutters.Count; i++)
			{
				this.bodyPartMeshCutters[i].GetComponent<Renderer>().sharedMaterial = this.BaseMaterial;
			}
		}
	}

	/// <summary>
	/// Null when the body has no such part.
	/// </summary>
	public BodyPartMeshCutter GetBodyPart(BodyPart part)
	{
		return this.bodyPartMeshCutters.Find(p => p.PartId == part);
	}

	public int GetBodyPartsCount()
	{
		return this.bodyPartMeshCutters.Count;
	}

	/// <summary>
	/// Armors exactly the parts the preset lists; a null preset leaves every part bare.
	/// </summary>
	public void SetArmorPreset(ArmorPreset preset)
	{
		for (int i = 0; i < this.bodyPartMeshCutters.Count; i++)
		{
			BodyPartMeshCutter part = this.bodyPartMeshCutters[i];
			part.IsArmored = preset != null && preset.CheckBodyPart(part.PartId);
		}
	}

	public void BreakArmor(BodyPart part)
	{
		this.GetBodyPart(part).RemoveBodyPart(BodyPartMeshCutter.CutMode.BreakArmor);
	}
}
