/*
 * Destroys the animated object as soon as the animator leaves the state this behaviour is attached
 * to.
 */
using DG.Tweening;
using UnityEngine;

public class SlotPuzzleCompleteBehavior : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Destroy(animator.gameObject);
        Debug.Log("BUTTS");
    }
}
