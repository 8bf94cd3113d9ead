using UnityEngine;

namespace Velrolia.CodyCross.Controller.Map
{
	/// <summary>
	/// Tells the world-complete modal when the bounce-in state has ended.
	/// </summary>
	public class ModalPackComplete_Bouncein_AnimEvent : StateMachineBehaviour
	{
        #region Animation Behaviour Events

		// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.GetComponent<ModalPackCompleteController>().OnShown();
		}

        #endregion
    }
}
