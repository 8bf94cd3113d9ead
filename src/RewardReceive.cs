using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a reward amount with the animator's "reward" trigger and calls back when the animation
/// ends.
/// </summary>
public class RewardReceive : MonoBehaviour 
{
    [SerializeField]
    private Text AmountText;
    
    private Animator Animator { get; set;}
    
    private void Awake()
    {
        Animator = GetComponent<Animator>();
    }
    
    public void Animate(int amount, Action callback = null)
    {
        AmountText.text = amount.ToString();
        Animator.SetTrigger("reward");
        StartCoroutine(AnimateCoroutine(callback));
    }

    private IEnumerator AnimateCoroutine(Action callback = null)
    {
        // The triggered state may not be entered until the next frame, so wait a frame and read
        // the length of the state being entered.
        yield return null;
        AnimatorStateInfo state = Animator.IsInTransition(0) ? Animator.GetNextAnimatorStateInfo(0) : Animator.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(state.length);
        if(callback != null) callback();
    }
}
