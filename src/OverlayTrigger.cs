using UnityEngine;

/// <summary>
/// Place on area where overlays should be triggered.
/// </summary>
[AddComponentMenu("SUPERHOT/Other/Overlay Trigger")]
[RequireComponent(typeof(BoxCollider))]
public class OverlayTrigger : MonoBehaviour {

	public OverlayObject[] objects;
	public float generalDurationScale = 1f;

	void Awake() {
		// Forcing trigger mode lets the player pass through and raises OnTriggerEnter.
		GetComponent<Collider>().isTrigger = true;
	}

	void OnTriggerEnter(Collider col) {
		if (col.gameObject.CompareTag("Player")) {
			for (int i = 0; i < objects.Length; i++) {
				objects[i].duration *= generalDurationScale;
			}
			OverlayQueue.Load(objects);
			// Removing the zone makes it fire once only, so the durations are scaled once.
			Destroy(gameObject);
		}
	}

}
