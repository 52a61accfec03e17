/*
 * Fades the red tint of the child Trail to transparent over lifeTime seconds, then destroys the
 * object.
 */
using UnityEngine;

public class BulletShatter : MonoBehaviour {


	private GameObject trail;
	private TrailRenderer trailRenderer;
	private float spawnTime;
	private float lifeTime = 0.4f;


	// Use this for initialization
	void Start () {
		trail = gameObject.transform.FindChild("Trail").gameObject;
		trailRenderer = trail.GetComponent<TrailRenderer>();
		spawnTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time - spawnTime > lifeTime){
			Destroy(gameObject);
		}
		// Alpha is 1 minus elapsed time over lifeTime; for example, 0.2 s into 0.4 s gives 0.5.
		trailRenderer.material.SetColor("_TintColor", new Color(1f,0f,0f,1f -  ((Time.time - spawnTime) / lifeTime)));
	}
}
