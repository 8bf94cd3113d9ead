using UnityEngine;

namespace Velrolia.CodyCross.Controller.Map
{
	/// <summary>
	/// Tells the world-complete modal when the hide state has ended. This is what finally
	/// deactivates it.
	/// </summary>
	public class ModalPackComplete_Hide_AnimEvent : StateMachineBehaviour
	{

        #region Animation Behaviour Events

		// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			animator.GetComponent<ModalPackCompleteController>().OnHidden();
		}

        #endregion
    }
}
