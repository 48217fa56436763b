using UnityEngine;

public class SubMenuAnimationBehaviour : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Clears "Replay" on entering the state, so it must be set again to replay.
		animator.SetBool ("Replay", false);
	}
}
