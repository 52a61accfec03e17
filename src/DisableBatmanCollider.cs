using UnityEngine;


public class DisableBatmanCollider : MonoBehaviour {
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Runs every frame, so any re-enable lasts one frame at most.
		GetComponent<Collider>().enabled = false;
	}
}
