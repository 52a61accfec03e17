/*
 * Disables the assigned target when a collider tagged Player enters this trigger.
 */
using UnityEngine;

public class DeactivateTargetOnPlayerEnter : MonoBehaviour {

	public GameObject TargetToDeactivate;

	void OnTriggerEnter(Collider col)
	{	
		if (col.gameObject.tag == "Player" && TargetToDeactivate != null) 
		{
			TargetToDeactivate.SetActive(false);
		}
	}
}
