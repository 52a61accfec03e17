/*
 * While a rigidbody stays in this trigger and its object is on the Pickups, DeadEnemies or Debris
 * layer, Force is added as a velocity change, ignoring mass.
 */
using UnityEngine;

public class SHForceField : MonoBehaviour {
	public Vector3 Force = Vector3.zero;

	private void OnTriggerStay (Collider other) {
		if (other.attachedRigidbody != null) {
			if (other.gameObject.layer == LayerMask.NameToLayer ("Pickups") || other.gameObject.layer == LayerMask.NameToLayer ("DeadEnemies") || other.gameObject.layer == LayerMask.NameToLayer ("Debris")) {
				other.attachedRigidbody.AddForce (Force, ForceMode.VelocityChange);
			}
		}
	}
}
