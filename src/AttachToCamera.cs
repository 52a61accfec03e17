/*
 * Each LateUpdate, places this object one unit in front of the chosen camera with the same
 * rotation. When usePlayerCamera is set, the camera comes from the object named WeaponCamera.
 */
using UnityEngine;

public class AttachToCamera : MonoBehaviour
{
	
	public Camera cam;
	public bool usePlayerCamera = true;

	// Use this for initialization
	void Start ()
	{
		if (usePlayerCamera)
		{
			cam = GameObject.Find ("WeaponCamera").GetComponent<Camera>();
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if (cam != null)
		{
			Quaternion newRotation = cam.transform.rotation;
			
			Vector3 newPosition = cam.transform.position;
			
			transform.position = newPosition;
			transform.rotation = newRotation;
			transform.position += transform.forward * 1f;
		}
	}
}
