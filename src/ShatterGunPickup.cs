using UnityEngine;

/// <summary>
/// Breaks the GunPickup on this object when it hits something faster than minShatterSpeed while no
/// hand holds it, as a dropped weapon that lands hard does. Unshatterable pickups stay whole.
/// </summary>
public class ShatterGunPickup : MonoBehaviour
{
    public float minShatterSpeed = 6f;
    private GunPickup gunPickup;

    private void Awake()
    {
        gunPickup = GetComponent<GunPickup>();
    }

    private void OnCollisionEnter(Collision col)
    {
        if (!gunPickup.IsPickedUp && !gunPickup.unshatterable && col.relativeVelocity.magnitude > minShatterSpeed && col.contacts.Length > 0)
        {
            gunPickup.Shatter(col.contacts[0].point);
        }
    }
}
