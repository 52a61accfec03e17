using UnityEngine;

/// <summary>
/// Empty component that adds no behaviour of its own.
/// </summary>
public class GrabbableObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
