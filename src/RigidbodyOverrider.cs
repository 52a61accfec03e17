/*
 * At start, when active, sets isKinematic on each Rigidbody found in its children. It does the
 * same for the Rigidbodies listed by a ChildrenInEditor component on this object.
 */
using UnityEngine;

public class RigidbodyOverrider : MonoBehaviour {
	public bool isKinematic = false;
	public bool isOverriderActive = true;

	
	// Use this for initialization
	void Start ()
	{
		if (isOverriderActive)
		{
			foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
			{
				body.isKinematic = isKinematic;
			}
			
			ChildrenInEditor childrens = transform.GetComponent<ChildrenInEditor>();
			if(childrens != null)
			{
				foreach (Rigidbody body in childrens.childrenRigidbodies)
				{
					body.isKinematic = isKinematic;
				}
			}
		}
	}
}
