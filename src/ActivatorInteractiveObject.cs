/*
 * Turns on the assigned GameObject when activated, and marks itself used even when none is
 * assigned.
 */
using UnityEngine;

public class ActivatorInteractiveObject : InteractiveObject {

	public GameObject ObjectToActivate;

	public override void Activate()
	{

		if (ObjectToActivate != null)
		{
			ObjectToActivate.SetActive(true);
			Used = true;
		
		}
		
		Used = true;
	}
}
