/*
 * An animator state behaviour that ties playback speed to the game's time scale during Punch and
 * Throw states and reports every state exit through a delegate.
 */
using UnityEngine;

public class HandAnimatorBehaviour : StateMachineBehaviour
{
    public delegate void OnStateExitDelegate(AnimatorStateInfo stateInfo, int layerIndex);
    public OnStateExitDelegate OnAnimatorStateExit;

    private bool scaledTime = false;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // scaledTime is fixed at entry. For example, in Punch with Time.timeScale at 0.25 the
        // animator plays at speed 0.25, while other states play at 1.
        if (stateInfo.IsName("Punch") || stateInfo.IsName("Throw"))
        {
            scaledTime = true;
        }
        else
        {
            scaledTime = false;
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.speed = scaledTime ? Time.timeScale : 1.0f;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The exit is reported only when a handler has been assigned.
        if (OnAnimatorStateExit != null)
        {
            OnAnimatorStateExit(stateInfo, layerIndex);
        }
    }
}
