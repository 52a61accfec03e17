/*
 * Removes any OVROverlay component on this object as soon as it wakes.
 */
using UnityEngine;

public class VRDebug : MonoBehaviour {
	
	void Awake () {
        OVROverlay over = GetComponent<OVROverlay>();
        if(over != null)
        {
            Destroy(over);
        }
	}
}
