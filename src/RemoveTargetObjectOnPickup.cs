/*
 * When a pickup message arrives, destroys Target and then this component, but only if Target is
 * set.
 */
using UnityEngine;

public class RemoveTargetObjectOnPickup : MonoBehaviour 
{
	public GameObject Target;

	public void OnPickupMessage()
	{
		if (Target != null)
		{
			Destroy(Target);
			Destroy(this);
		}
	}
}
