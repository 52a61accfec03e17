using UnityEngine;

public class BloodParticleCustomScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Sticks the particle at the first contact point by removing its physics parts and then this
	/// script.
	/// </summary>
	void OnCollisionEnter(Collision col){
		Destroy(gameObject.GetComponent<Rigidbody>());
		Destroy(gameObject.GetComponent<Collider>());
		transform.position = col.contacts[0].point;

		Destroy (this);
	}
}
