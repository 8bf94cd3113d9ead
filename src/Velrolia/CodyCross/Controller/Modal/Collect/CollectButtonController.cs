/*
 * Turns raw pointer events into a click for one modal button. OnEnter and OnLeave track whether
 * the pointer is over the button. OnPress arms it when it is interactable. OnRelease fires OnClick
 * and a sound only if the button was armed and the pointer is still inside.
 */
using Velrolia.CodyCross.Controller.Sound;
using System;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Modal.Collect
{
    public class CollectButtonController : MonoBehaviour
    {
        public Action OnClick;

        [SerializeField] private AudioClip buttonPressSound;
        [SerializeField] private Animator ButtonAnimator;

        /// <summary>
        /// Set only by OnPress and cleared by every armed release, so a release without a matching
        /// press does nothing.
        /// </summary>
        private bool Pressed;
        private bool InBounds;
        private bool Interactable = true;

        public void OnEnter()
        {
            InBounds = true;
        }

        public void OnLeave()
        {
            InBounds = false;
        }

        public void OnPress()
        {
            if (Interactable)
            {
                ButtonAnimator.SetTrigger("pressed");
                Pressed = true;
            }
        }

        /// <summary>
        /// A release inside the button fires OnClick and plays the sound without a "released"
        /// trigger. A release outside only plays "released" to undo the press animation.
        /// </summary>
        public void OnRelease()
        {
            if (!Pressed)
                return;

            if (InBounds)
            {
                if (OnClick != null)
                    OnClick();

                SoundManager.Instance.PlaySound(buttonPressSound);
            }
            else
            {
                ButtonAnimator.SetTrigger("released");
            }

            Pressed = false;
        }

        public void Reset()
        {
            Interactable = true;
            ButtonAnimator.SetTrigger("reset");
        }
    }
}
