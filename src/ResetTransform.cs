/*
 * Pins this object to the world origin with identity rotation in Awake, Update and LateUpdate,
 * overriding changes made earlier in the frame.
 */
using UnityEngine;

public class ResetTransform : MonoBehaviour {

	void Awake () {
        transform.position = new Vector3(0, 0, 0);
        transform.rotation = Quaternion.identity;
	}
	
	void  Update () {
        transform.position = new Vector3(0, 0, 0);
        transform.rotation = Quaternion.identity;
    }

    void LateUpdate()
    {
        transform.position = new Vector3(0, 0, 0);
        transform.rotation = Quaternion.identity;
    }
}
