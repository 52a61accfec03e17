/*
 * Mirrors animator states onto an EvneTiaController. Entering Punch or Hit raises the matching
 * flag, and leaving it clears the flag and asks the controller's animator to queue the next punch
 * or melee animation.
 */
using UnityEngine;

public class EvneTiaAnimationsScript : StateMachineBehaviour
{
    public EvneTiaController Controller
    {
        get;
        set;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Controller is assigned from outside; until then, state changes are ignored.
        if (Controller != null)
        {
            if (stateInfo.IsName("Punch"))
            {
                // The height check runs before the punch flag is raised.
                Controller._animator.CheckPlayerHeight();
                Controller.IsInPunchAnim = true;
            }

            if (stateInfo.IsName("Hit"))
            {
                Controller.IsInHitAnim = true;
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Controller != null)
        {
            if (stateInfo.IsName("Punch"))
            {
                Controller.IsInPunchAnim = false;
                Controller._animator.SetNextPunchAnim();
            }

            if (stateInfo.IsName("Hit"))
            {
                Controller.IsInHitAnim = false;
                Controller._animator.SetNextMeleeWeaponAnimation();
            }
        }
    }
}
