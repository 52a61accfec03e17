using UnityEngine;

/// <summary>
/// Marks a ragdoll bone of an enemy body; oppositePart is the same bone on the other side.
/// </summary>
public class BodyPart : MonoBehaviour
{
	public BodyPart oppositePart;
}
