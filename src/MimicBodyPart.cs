using UnityEngine;

/// <summary>
/// An animated body part whose ragdoll twin is target. The Biped above keeps the twin on this part
/// while the ragdoll is off; hits on this part push the twin.
/// </summary>
public class MimicBodyPart : MonoBehaviour
{
	public Transform target;
}
