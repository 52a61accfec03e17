/*
 * Records a floppy's parent and local pose in Setup and puts it back there on Respawn. Setup must
 * run first, or Respawn hits an unset reference.
 */
using UnityEngine;

public class FloppyRespawn : MonoBehaviour {

    private SUPERHOTFloppy Floppy;
    private Vector3 respawnPosition;
    private Quaternion respawnRottation;
    private Transform parent;

    public void Setup(SUPERHOTFloppy floppy)
    {
        Floppy = floppy;
        // Local values are kept because they only mean the same pose once the object is back under
        // the same parent.
        respawnPosition = Floppy.transform.localPosition;
        respawnRottation = Floppy.transform.localRotation;
        parent = Floppy.transform.parent;
    }

    // Update is called once per frame
    void Update () {
	}

    public void Respawn() {
        // Reparenting comes first so the stored local position and rotation are read relative to
        // the original parent, not whatever holds the floppy now.
        Floppy.transform.SetParent(parent);
        Floppy.transform.localPosition = respawnPosition;
        Floppy.transform.localRotation = respawnRottation;

    }
}
