/*
 * An animator state behaviour that times idle rifle poses and steers them through the "RifleIdle"
 * integer. Each idle state picks its wait on entry. After the wait, ironsights switch to hip (1)
 * and hip switches to a break (2 or 3). Leaving any state sets the value back to 0.
 */
using UnityEngine;

public class IdleStandBehaviour : StateMachineBehaviour {

	public float SwitchToHipTimeMin = 1f;
	public float SwitchToHipTimeMax = 2f;

	public float SwitchToHipBreakTimeMin = 1f;
	public float SwitchToHipBreakTimeMax = 2f;

	float elapsedTime = 0f;

	private float switchToHipTime = 0f;
	private float switchToHipBreakTime = 0f;

	private IdleState state;

	public PuppetController PuppetController;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// A state whose name matches none of these leaves state as it was; the timer is reset in
		// every case.
		if(stateInfo.IsName("Idle_Hip")){
			switchToHipBreakTime = Random.Range(SwitchToHipBreakTimeMin, SwitchToHipBreakTimeMax);
			state = IdleState.Hip;
		}else if(stateInfo.IsName("Idle_HipBreak1")){
			state = IdleState.HipBreak1;
		}else if(stateInfo.IsName("Idle_HipBreak2")){
			state = IdleState.HipBreak2;
		}else if(stateInfo.IsName("Idle_Ironsights")){
			switchToHipTime = Random.Range(SwitchToHipTimeMin, SwitchToHipTimeMax);
			state = IdleState.Ironsights;
		}

		elapsedTime = 0f;
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Unscaled time keeps these waits the same under slow motion or a zero time scale.
		elapsedTime += Time.unscaledDeltaTime;

		switch(state){
			case IdleState.Ironsights:				
				if(elapsedTime >= switchToHipTime){
					animator.SetInteger("RifleIdle", 1);
				}
				break;
			case IdleState.Hip:
				if(elapsedTime >= switchToHipBreakTime){
					// Random.Range with integer bounds excludes the maximum, so this is 2 or 3,
					// picked again on each update until the animator leaves the state.
					animator.SetInteger("RifleIdle", Random.Range(2, 4));
				}
				break;
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetInteger("RifleIdle", 0);
		elapsedTime = 0f;
	}

	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
	}

	override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
	}

	private enum IdleState{Ironsights, Hip, HipBreak1, HipBreak2}
}
