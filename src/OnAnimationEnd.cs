/*
 * Logs a message when the animator leaves this state.
 */
using UnityEngine;

public class OnAnimationEnd : StateMachineBehaviour {
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Debug.Log("car animation end");
	}
}
