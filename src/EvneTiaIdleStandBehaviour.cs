/*
 * Animator state behaviour that sets upperBodyBlend on each state update: 1 while the current
 * state is named Idle and AllowUpperBodyIdleBlend is on, otherwise -1.
 */
using UnityEngine;

public class EvneTiaIdleStandBehaviour : StateMachineBehaviour {
    public bool AllowUpperBodyIdleBlend = false;
    public float UpperBodyBlendSpeed = 1f;

    private float upperBodyBlend;
    private float upperBodyBlendWeight;

    public void ForceMaxBlendWeight() {
        upperBodyBlendWeight = 1f;
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Both conditions must hold, so a state with any other name gets -1 even when blending is
        // allowed.
        if (stateInfo.IsName("Idle") && AllowUpperBodyIdleBlend)
        {
            upperBodyBlend = 1f;
        } else
        {
            upperBodyBlend = -1f;
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    }
}
