using UnityEngine;

public class BulletSpawnerTrigger : MonoBehaviour {

	public TestBulletSpawner spawner;
	// Use this for initialization
	void Start () {
		if (spawner != null) {
						// Keeps the spawner off until the player enters this trigger.
						spawner.gameObject.SetActive (false);
				}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider col){

		if (!col.gameObject.CompareTag("Player"))
		{ return; }

		if (spawner != null) {
						spawner.gameObject.SetActive (true);
				}
		// Destroys the whole trigger object, so it fires only once.
		Destroy (this.gameObject);
	}

}
