/*
 * Destroys the animated GameObject when its animator leaves this state.
 */
using UnityEngine;

public class SlotAnimationState : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Destroy(animator.gameObject);
    }

}
