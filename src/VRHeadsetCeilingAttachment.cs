/*
 * Unparents its object on Awake, so the object stops following its former parent.
 */
using UnityEngine;


public class VRHeadsetCeilingAttachment : MonoBehaviour 
{
    void Awake() 
    {
        transform.parent = null;
    }

    void Start() 
    {
    }

    void Update() 
    {
    }
}
