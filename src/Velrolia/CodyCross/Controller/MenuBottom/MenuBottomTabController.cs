/*
 * Base for the bottom menu's tab pages. The menu calls DidAppear and DidLeave as a page is shown
 * or left, and ActivateIcon gives subclasses a pop-in and a looping pulse for an icon.
 */
using DG.Tweening;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.MenuBottom
{
    public abstract class MenuBottomTabController : MonoBehaviour
    {
        public abstract void DidAppear();
        public abstract void DidLeave();

        public void ActivateIcon(GameObject icon, bool activate)
        {
            // Acts only when the state changes, so repeated calls with the same value do not
            // restart the animation.
            if(activate != icon.activeSelf)
            {
                icon.SetActive(activate);
                icon.transform.localScale = Vector3.zero;
                
                if(activate)
                {
                    icon.transform.DOKill();
                
                    icon.transform.DOScale(1f,       0.5f);
                    
                    //JUICE
                    Sequence sequence = DOTween.Sequence();
                    // Each loop lasts 5 s: the icon idles until 3.7 s, grows to 1.3 by 4.5 s, and
                    // shrinks back by 5.0 s, repeating forever. SetTarget lets the next DOKill on
                    // this transform stop the loop.
                    sequence.Insert(3.7f, icon.transform.DOScale(1.3f,  0.8f).SetEase(Ease.OutElastic));
                    sequence.Insert(4.5f, icon.transform.DOScale(1f,    0.5f).SetEase(Ease.InOutCubic));
                    sequence.SetLoops(-1);
                    sequence.SetTarget(icon.transform);
                    sequence.Play();
                }
            }
        }
    }
}
