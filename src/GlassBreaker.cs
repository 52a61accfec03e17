/*
 * When this object hits something that has a BreakGlass component, it hands the collision to that
 * glass for handling in the glass's fixed update. If this object is also a gun pickup, it becomes
 * pickable at once.
 */
using UnityEngine;

public class GlassBreaker : MonoBehaviour {
    private Collision collisionToHandleOnFixedUpdate;

    void OnCollisionEnter(Collision col)
    {
        BreakGlass breakGlass = col.gameObject.GetComponent<BreakGlass>();
        GunPickup gunPickup = gameObject.GetComponent<GunPickup>();

        if(breakGlass != null)
        {
            breakGlass.collisionToHandleOnFixedUpdate = col;
            if (gunPickup != null) 
            { 
                gunPickup.MakeInstantlyPickable();
            }
        }
    }
}
