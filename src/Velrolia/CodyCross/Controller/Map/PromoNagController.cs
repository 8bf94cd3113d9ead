/*
 * Drives the map's promotion badge: a countdown to the promo's end date and, when the promo
 * service requests it, a one-off slide-out animation. Start deactivates the object when there is
 * no promo to show and records the slider's resting x. Init stores the promo and the click
 * callback, starts the timer coroutine and may schedule Animate after SecondsToOpen. Animate
 * builds a single DOTween sequence that slides the panel in, spins and pulses the world while
 * blinking the flag, slides it back, and marks the animation as seen on completion. Hide fades the
 * canvas group out and then destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Coroutine;
using LiteDB;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Velrolia.CodyCross.Controller.Map
{
    public class PromoNagController : MonoBehaviour
    {
        [Header("Anim Refs")]
        [SerializeField] private RectTransform PromoSlider;
        [SerializeField] private RectTransform AnimatedWorld;
        [SerializeField] private Image FlagImg;
        [SerializeField] private Text TimerLbl;

        private DateTime EndTime;
        private float StartX;
        
        private Sequence ShowSequence;
        
        private Action<Promo> OnClickCallback;
        private Promo Promo;

        private float SecondsToOpen = 2f;
        
        private void Start()
        {
            if (PromoService.ShouldShowPromo() == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // The closing tween returns the slider to this resting x.
            StartX = PromoSlider.localPosition.x;
        }

        public void Init(Promo promo, Action<Promo> onClickCallback)
        {
            Promo = promo;
            OnClickCallback = onClickCallback;

            EndTime = PromoService.GetPromoEndDate(Promo.ProductId);
            StartCoroutine(UpdateTimer());
            
            if (PromoService.ShouldAnimateMapNag())
            {
                StartCoroutine(this.RunDelayed(SecondsToOpen, Animate));
            }
        }

        private IEnumerator UpdateTimer()
        {
            while (true)
            {
                // Negative spans are clamped, so an expired promo reads 0:00:00 instead of
                // negative fields.
                TimeSpan delta = EndTime - DateTime.Now;

                if(delta < TimeSpan.Zero)
                    delta = TimeSpan.Zero;

                // Hours include whole days, so the first field can exceed 24; 1 day, 3 h, 5 min
                // and 9 s reads 27:05:09.
                TimerLbl.text = (delta.Days * 24 + delta.Hours) + ":" +
                                      delta.Minutes.ToString("00") + ":" + delta.Seconds.ToString("00");

                // Refreshes twice a second for as long as the coroutine keeps running on this
                // object.
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void Animate()
        {
            float BlinkIn = 0.3f;
            float MiddleAnim = 0.33333333f;
            float MiddleAnimBlink = 0.33333333f;
            float MiddleAnimLenth = 1.08333334f;
            
            float Out = 1.0f;

            // With these values the slide-in runs 0–0.3 s and the spin runs 0.3–1.383 s. The
            // shrink and flag fade-out start at 0.3 s, and the regrow and fade-in start at Time2 =
            // 0.3 + 1.0833 − 0.3333 = 1.05 s, ending with the spin. The slide-back starts at Time3
            // = 0.3 + 1.0833 + 1.0 = 2.383 s and ends near 2.683 s.
            float Time1 = BlinkIn;
            float Time2 = Time1 + MiddleAnimLenth - MiddleAnimBlink;
            float Time3 = Time1 + MiddleAnimLenth + Out;
            
            ShowSequence = DOTween.Sequence();

            ShowSequence.Insert(0, PromoSlider.DOLocalMoveX(0.0f, BlinkIn).SetEase(Ease.InOutCubic));
            
            ShowSequence.Insert(Time1, AnimatedWorld.DOScale(0.94f, MiddleAnim).SetEase(Ease.InOutCubic));
            ShowSequence.Insert(Time1, FlagImg.DOFade(0.0f, MiddleAnimBlink).SetEase(Ease.Linear));
            
            // SetRelative makes −360° a full turn from the current rotation, and FastBeyond360
            // keeps that full turn instead of reducing it to no movement.
            ShowSequence.Insert(Time1, AnimatedWorld.DORotate(new Vector3(0.0f, 0.0f, -360f), MiddleAnimLenth , RotateMode.FastBeyond360).SetRelative().SetEase(Ease.InOutCubic));

            ShowSequence.Insert(Time2, AnimatedWorld.DOScale(1.0f, MiddleAnim).SetEase(Ease.InOutCubic));
            ShowSequence.Insert(Time2, FlagImg.DOFade(1.0f, MiddleAnimBlink).SetEase(Ease.Linear));
            
            ShowSequence.Insert(Time3, PromoSlider.DOLocalMoveX(StartX, BlinkIn).SetEase(Ease.InOutCubic));

            // The seen flag is written only from OnComplete, that is, when the sequence plays to
            // its end.
            ShowSequence.OnComplete(() => { PromoService.SetSeenAnimation(); });
            
            ShowSequence.Play();
        }

        public void Hide()
        {
            CanvasGroup CG = GetComponent<CanvasGroup>();
            // The GameObject is captured so that the callback, which runs after the 0.3 s fade,
            // can check whether it still exists and is active before destroying it.
            GameObject GO = gameObject;
            Tween t = CG.DOFade(0.0f, 0.3f);
            t.OnComplete(() =>
            {
                if (GO != null && GO.activeInHierarchy)
                {
                    Destroy(GO);
                }
            });
        }

        public void OnClick()
        {
            if (OnClickCallback != null)
            {
                OnClickCallback.Invoke(Promo);
            }
        }
    }
}
