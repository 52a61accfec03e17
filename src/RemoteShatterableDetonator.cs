/*
 * Makes the Shatterable on this object explode each time P is pressed; RequireComponent keeps that
 * component present.
 */
using UnityEngine;


[RequireComponent(typeof(Shatterable))]
public class RemoteShatterableDetonator : MonoBehaviour
{
	
	private Shatterable shatterable;


	private void Start()
	{
		shatterable = transform.GetComponent<Shatterable>();
	}


	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.P))
			shatterable.ShatterExplosion();
	}
}
