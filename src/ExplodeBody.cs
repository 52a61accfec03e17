/*
 * On start, shatters the head, raises the body's explosion force, then removes every child body
 * part, using Method5B2 for about one part in ten and Method5A2 otherwise.
 */
using UnityEngine;

public class ExplodeBody : MonoBehaviour {

	void Start () {
		GetComponent<BodyMeshCutter> ().GetBodyPart (BodyMeshCutter.BodyPart.Head).RemoveBodyPart (BodyPartMeshCutter.CutMode.Shatter, true, true, 0f);

		GetComponent<BodyMeshCutter> ().ExplosionForce = 10000f;

		BodyPartMeshCutter[] parts = GetComponent<BodyMeshCutter> ().GetComponentsInChildren<BodyPartMeshCutter> ();
		foreach (BodyPartMeshCutter part in parts) {
			part.RemoveBodyPart (Random.value > 0.9f ? BodyPartMeshCutter.CutMode.Method5B2 : BodyPartMeshCutter.CutMode.Method5A2, true, true, 0f);
		}
	}
	
	void Update () {
	
	}
}
