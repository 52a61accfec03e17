using UnityEngine;

/// <summary>
/// Place on area where texts should be triggered.
/// </summary>
[AddComponentMenu("SUPERHOT/Other/Text Trigger")]
[RequireComponent(typeof(BoxCollider))]
public class TextTrigger : MonoBehaviour {

	public OverlayWord[] words;
	public float generalDurationScale = 1f;
	
	void Awake() {
		GetComponent<Collider>().isTrigger = true;
	}
	
	void OnTriggerEnter(Collider col) {
		// Only the player shows the captions; other colliders are ignored.
		if (!col.gameObject.CompareTag("Player")) {
			return;
		}

		ScaleDurations(generalDurationScale);
		TextManager.Display(words, null);
		
		// Removing the zone keeps the stored durations from being scaled again.
		Destroy(gameObject);
	}

	void ScaleDurations(float scale) {
		for (int i = 0; i < words.Length; i++) {
			words[i].durationScale *= scale;
		}
	}

}
