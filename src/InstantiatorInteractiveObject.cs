/*
 * Spawns a copy of the assigned object on activation, and marks itself used either way.
 */
using UnityEngine;

public class InstantiatorInteractiveObject : InteractiveObject {

	public GameObject ObjectToInstantiate;

	public override void Activate()
	{

		if (ObjectToInstantiate != null)
		{
			GameObject.Instantiate(ObjectToInstantiate);
			Used = true;
		}
		
		Used = true;
	}
}
