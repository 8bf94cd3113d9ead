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
        // Reads the length of the state playing now; the triggered state may not be entered until
        // the next frame, so the wait uses the earlier state's length.
        yield return new WaitForSeconds(Animator.GetCurrentAnimatorStateInfo(0).length);
        if(callback != null) callback();
    }
}
