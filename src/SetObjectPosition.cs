/*
 * Moves the object to FinalObjectPosition in world space at Start, and Apply repeats this on
 * demand.
 */
using UnityEngine;

public class SetObjectPosition : MonoBehaviour
{
	private void Start()
	{
		this.Apply();
	}

	private void Update()
	{
	}

	public void Apply()
	{
		base.transform.position = this.FinalObjectPosition;
	}

	public Vector3 FinalObjectPosition;
}
