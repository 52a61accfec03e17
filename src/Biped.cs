using UnityEngine;

/// <summary>
/// Switches a body between its animation and a ragdoll made of the targets of its MimicBodyParts.
/// With the ragdoll off the targets are kinematic and follow the animated parts; GetUp blends them
/// back from where they fell.
/// </summary>
public class Biped : MonoBehaviour
{
	/// <summary>
	/// The body's Animator; the one on this object when not set.
	/// </summary>
	public Animator animator;

	private MimicBodyPart[] parts;

	private Vector3[] fallenPositions;

	private Quaternion[] fallenRotations;

	private bool ragdoll;

	private float getUpTime;

	private float getUpDuration;

	private void Awake()
	{
		if (this.animator == null)
		{
			this.animator = base.GetComponent<Animator>();
		}
		this.parts = base.GetComponentsInChildren<MimicBodyPart>();
		this.fallenPositions = new Vector3[this.parts.Length];
		this.fallenRotations = new Quaternion[this.parts.Length];
	}

	public void EnableRagdoll()
	{
		this.ragdoll = true;
		this.SetKinematic(false);
	}

	public void DisableRagdoll()
	{
		this.ragdoll = false;
		this.getUpDuration = 0f;
		this.SetKinematic(true);
	}

	/// <summary>
	/// Ends the ragdoll and moves each bone from where it lies to its animated pose over duration
	/// seconds.
	/// </summary>
	public void GetUp(float duration)
	{
		for (int i = 0; i < this.parts.Length; i++)
		{
			this.fallenPositions[i] = this.parts[i].target.position;
			this.fallenRotations[i] = this.parts[i].target.rotation;
		}
		this.DisableRagdoll();
		this.getUpDuration = duration;
		this.getUpTime = 0f;
	}

	private void SetKinematic(bool kinematic)
	{
		for (int i = 0; i < this.parts.Length; i++)
		{
			this.parts[i].target.GetComponent<Rigidbody>().isKinematic = kinematic;
		}
	}

	/// <summary>
	/// After the animation has posed the parts for this frame, the kinematic twins are put on them.
	/// </summary>
	private void LateUpdate()
	{
		if (this.ragdoll)
		{
			return;
		}
		this.getUpTime += Time.deltaTime;
		float blend = this.getUpTime < this.getUpDuration ? this.getUpTime / this.getUpDuration : 1f;
		for (int i = 0; i < this.parts.Length; i++)
		{
			Transform target = this.parts[i].target;
			target.position = Vector3.Lerp(this.fallenPositions[i], this.parts[i].transform.position, blend);
			target.rotation = Quaternion.Slerp(this.fallenRotations[i], this.parts[i].transform.rotation, blend);
		}
	}
}
