using UnityEngine;

/// <summary>
/// A replacement head (a pumpkin, say) parented to an enemy's head. Its colliders take the hits
/// for the head, whose own collider is turned off while it is worn.
/// </summary>
public class CustomEnemyHead : MonoBehaviour
{
	[HideInInspector]
	public EvneTiaBodyPart Head;

	public RendererWrapper Renderer;

	/// <summary>
	/// The head part that a collider of a custom head stands for; null for any other collider.
	/// </summary>
	public static EvneTiaBodyPart GetBodyPartFromCustomHeadCollider(GameObject colliderObject)
	{
		CustomEnemyHead customHead = colliderObject.GetComponentInParent<CustomEnemyHead>();
		return customHead != null ? customHead.Head : null;
	}
}
