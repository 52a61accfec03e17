/*
 * On start, climbs the hierarchy to the nearest Weapon and hands it this object's Animator, plus
 * this transform as the throwaway spawn point if flagged. Without a Weapon ancestor, the component
 * removes itself.
 */
using UnityEngine;

public class AnimationDummy : MonoBehaviour {

    private Weapon parentWeapon;

    public bool	GivesThrowawaySpawnTransform;

    // Use this for initialization
    void Start () 
    {
        parentWeapon = GetParentWeapon();

        if (parentWeapon != null)
        {
            parentWeapon.RegisterAnimationController(this.gameObject.GetComponent<Animator>());

			if (GivesThrowawaySpawnTransform)
			{
                parentWeapon.throwAwaySpawnTransform = this.transform;
			}
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// The search starts at this object itself, so a Weapon on the same object counts; it returns
    /// null after reaching the root without finding one.
    /// </summary>
    private Weapon GetParentWeapon()
    {
        Transform parentToCheck = this.transform;
        
        //check if parent has weapon script
        while (parentToCheck.GetComponent<Weapon>() == null)
        {
            //check for quit condition - no parent
            if (parentToCheck.parent != null)
            {
                parentToCheck = parentToCheck.parent;
            }
            else
            {
                return null;
            }
        }
        
        return parentToCheck.gameObject.GetComponent<Weapon>();
    }

}
