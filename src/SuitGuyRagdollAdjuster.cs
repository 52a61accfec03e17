/*
 * Tunes the ragdoll of a suit character once at Start. Every child Rigidbody gets the same drag
 * and physics material, and its collider and joint are then resized or limited by the bone name
 * found after the colon in its GameObject name. Each case assumes the bone has the matching
 * collider type, and a CharacterJoint where limits are set.
 */
using UnityEngine;

public class SuitGuyRagdollAdjuster : MonoBehaviour
{
	public bool AndThenITookAnArrowToTheKnee;

	public PhysicMaterial RagdollMaterial;

	private void Start()
	{
		Rigidbody[] componentsInChildren = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rigidbody in componentsInChildren)
		{
			CapsuleCollider component = rigidbody.gameObject.GetComponent<CapsuleCollider>();
			BoxCollider component2 = rigidbody.gameObject.GetComponent<BoxCollider>();
			SphereCollider component3 = rigidbody.gameObject.GetComponent<SphereCollider>();
			CharacterJoint component4 = rigidbody.gameObject.GetComponent<CharacterJoint>();
			rigidbody.drag = rigidbody.mass / 10f;
			// This second assignment overrides the first, so every body ends up with drag 6
			// whatever its mass.
			rigidbody.drag = 6f;
			// Every rigidbody needs a Collider on the same GameObject, since its material is set
			// here with no check.
			rigidbody.GetComponent<Collider>().material = RagdollMaterial;
			// Names must contain a colon. For example, "Rig:LeftLeg" yields "LeftLeg" for the
			// switch, and any bone not listed keeps its collider as is.
			string[] array = rigidbody.gameObject.name.Split(':');
			switch (array[1])
			{
			case "LeftUpLeg":
			case "RightUpLeg":
				component.radius = 0.08f;
				break;
			case "LeftLeg":
			case "RightLeg":
				component.radius = 0.06f;
				component.height = 0.3f;
				component.center = new Vector3(0f, 0.26f, 0f);
				break;
			// The head uses a SphereCollider and can swing up to 90 degrees on both swing axes.
			case "Head":
				component3.radius = 0.122f;
				component4.swing1Limit = new SoftJointLimit
				{
					limit = 90f
				};
				component4.swing2Limit = new SoftJointLimit
				{
					limit = 90f
				};
				break;
			// The spine uses a BoxCollider whose centre is raised by 0.24 along local Y.
			case "Spine":
				component2.size = new Vector3(0.34f, 0.46f, 0.22f);
				component2.center = new Vector3(0f, 0.24f, 0f);
				break;
			// The upper arm's twist range runs from -180 to 20 degrees, with swing limits of 10
			// and 120.
			case "LeftArm":
			case "RightArm":
				component.radius = 0.06f;
				component4.swing1Limit = new SoftJointLimit
				{
					limit = 10f
				};
				component4.swing2Limit = new SoftJointLimit
				{
					limit = 120f
				};
				component4.lowTwistLimit = new SoftJointLimit
				{
					limit = -180f
				};
				component4.highTwistLimit = new SoftJointLimit
				{
					limit = 20f
				};
				break;
			case "LeftForeArm":
			case "RightForeArm":
				component.radius = 0.043f;
				component.center = new Vector3(0f, 0.17f, 0f);
				component.height = 0.25f;
				break;
			}
		}
	}
}
