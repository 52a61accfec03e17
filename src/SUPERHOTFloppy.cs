using UnityEngine;

public class SUPERHOTFloppy : MonoBehaviour {
	public bool ResetProgressDisc;
	public ThrowableItemVR DiskItself;
	public FloppyRespawn RespawnScript;

	public GenericExecutable[] Executables;

	public bool Undroppable = true;
	public float PickupDistance = 0.15f;

	private void Awake () {
		// If there is no floppy script, we will take all of the GenericScripts and if there is a respawner, copy that
		// and lastly transform it to one we can use ourselves
		if (GetComponent<ThrowableItemVR> () == null) {
			Executables = GetComponents<GenericExecutable> ();

			// DiskItself must be set in the inspector here. If that object is active, the added
			// component's Awake runs before the fields below are copied.
			SUPERHOTFloppy diskFloppy = DiskItself.gameObject.AddComponent<SUPERHOTFloppy> ();

			// If there is a respawn script we will need to copy it and run setup again on it here
			if (RespawnScript != null) {
				diskFloppy.RespawnScript = RespawnScript;
				diskFloppy.RespawnScript.Setup (diskFloppy);
			}
			// Other stuff that is public
			diskFloppy.ResetProgressDisc = ResetProgressDisc;
			diskFloppy.Executables = Executables;
		}

		// Set the disk itself to undroppable
		if (Undroppable == true) {
			// Replaces any inspector value. A ThrowableItemVR is required on this object or a
			// child.
			DiskItself = GetComponentInChildren<ThrowableItemVR> ();
			DiskItself.Undroppable = true;

			// Fix the pickup distance if there is any
			DiskItself.overridePickupDistance = true;
			DiskItself.ownPickupDistance = PickupDistance;
		}
	}

	private void Start () {
		
	}

	private void Update () {
		
	}

	/// <summary>
	/// Requires RespawnScript, and a ThrowableItemVR and a Collider on this object.
	/// </summary>
	public void Respawn () {
		RespawnScript.Respawn ();

		// Enable the throwable item script
		GetComponent<ThrowableItemVR> ().enabled = true;
		// Also enable the collider
		GetComponent<Collider> ().enabled = true;
	}
}
