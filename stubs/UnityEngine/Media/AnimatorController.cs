// Stand-in for the Unity engine's AnimatorOverrideController and StateMachineBehaviour.
namespace UnityEngine
{
    /// <summary>
    /// Derives from Object here; Unity's derives from RuntimeAnimatorController.
    /// </summary>
    public class AnimatorOverrideController : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
