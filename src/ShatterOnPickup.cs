/*
 * When OnPickupMessage is invoked, shatters the GunPickup on this object.
 */
using UnityEngine;

public class ShatterOnPickup : MonoBehaviour {

    private void OnPickupMessage() {
        GetComponent<GunPickup>().Shatter();
    }

}
