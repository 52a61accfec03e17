/*
 * When the Player first stays inside this trigger, breaks the linked glass at the player's
 * position, then destroys the trigger 0.1 seconds or more later.
 */
using UnityEngine;

public class BreakGlassTrigger : MonoBehaviour {

	public GameObject GlassToBreak;

	/// <summary>
	/// Zero means not triggered yet; OnTriggerStay checks it so the glass breaks only once.
	/// </summary>
	float collisionTime = 0f;
	
	// Update is called once per frame
	void Update () {
	
		if(Time.time - collisionTime >= 0.1f && collisionTime != 0f){
			Destroy(gameObject);
		}
	}

	void OnTriggerStay(Collider col){
		if(col.gameObject.CompareTag("Player") && collisionTime == 0)
		{
			collisionTime = Time.time;
			GlassToBreak.GetComponent<BreakGlass>().ImmediateBreak(col.gameObject.transform.position);
		}
	}
}
