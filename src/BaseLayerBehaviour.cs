using UnityEngine;

/// <summary>
/// Each time a listed state is entered, movement is disabled; entering any other state on this
/// layer enables it again.
/// </summary>
public class BaseLayerBehaviour : StateMachineBehaviour {

    public PuppetController PuppetController = null;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Nothing happens unless a PuppetController has been assigned.
        if (this.PuppetController != null)
        {
            this.PuppetController.CanMove = !(
                stateInfo.IsName("StandToCrouch") ||
                stateInfo.IsName("CrouchToStand") ||
                stateInfo.IsName("Idle_Ironsights") ||
                stateInfo.IsName("Idle_Hip") ||
                stateInfo.IsName("Idle_HipBreak1") ||
                stateInfo.IsName("Idle_HipBreak2") ||
                stateInfo.IsName("Jump")
                );
        }
    }

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}
}
