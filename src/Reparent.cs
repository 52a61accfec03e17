/*
 * At start, moves under TargetParent. With no parent it goes to the scene root, at the world
 * origin with no rotation.
 */
using UnityEngine;

public class Reparent : MonoBehaviour {
	public Transform TargetParent;
	// Use this for initialization
	void Start () {
		this.transform.SetParent(TargetParent);
		
		if (TargetParent == null)
		{
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
		}
	}
	
}
