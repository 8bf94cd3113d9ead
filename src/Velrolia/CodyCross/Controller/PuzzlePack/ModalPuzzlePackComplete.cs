/*
 * Shows the pack-complete modal. Show fills in the pack name and icon, keeps the controller and
 * starts the entry animation, and the continue button reports back to that controller. AnimateShow
 * completes running tweens, resets each element to its start state, then builds one sequence that
 * fades, drops, scales and ticks them in. Child elements are found by fixed paths under Content,
 * so the prefab must keep that hierarchy.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Extensions;
using Velrolia.CodyCross.Util.Animation;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
	public class ModalPuzzlePackComplete : MonoBehaviour
	{		
		[HeaderAttribute("SFX")]
		public PuzzlePackCompleteSounds sounds;

		[System.Serializable]
		public struct PuzzlePackCompleteSounds
		{
			public AudioClip main;
		}

		[SerializeField]
		private Text completeLabel;

		[SerializeField]
		private Image packIconImage;

		private PuzzlePackSceneController controller;

		public void Show(string packName, Sprite packIcon, PuzzlePackSceneController controller)
		{
			this.controller = controller;

			completeLabel.text = string.Format(Localizable.GetTranslation("inside_pack_complete"), packName.ToUpper());

			if (packIcon != null)
			{
				packIconImage.sprite = packIcon;
			}
			else
			{
				// With no icon, the image is hidden and its sprite is left unchanged.
				packIconImage.enabled = false;
			}

			AnimateShow();
		}

		void AnimateShow()
		{
			// Completes every running DOTween tween, not only this modal's, before positions are
			// read.
			DOTween.CompleteAll();
			gameObject.SetActive(true);

			var background = GetComponent<Image>();

			var message = (RectTransform)GetComponent<RectTransform>().Find("Content/PackCompleteMsg");
			// The laid-out position is saved before the message is moved above the top of the
			// screen.
			var message_finaltPosY = message.position.y;

			var packIcon = (RectTransform)GetComponent<RectTransform>().Find("Content/PackImageHolder/PackIcon");
			var largeTick = (RectTransform)GetComponent<RectTransform>().Find("Content/PackImageHolder/LargeTick");
			var spinningBg = (RectTransform)GetComponent<RectTransform>().Find("Content/PackImageHolder/SpinningBg");
			var continueBtn = (RectTransform)GetComponent<RectTransform>().Find("Content/ContinueBtn");

			// Delay after the fades begin before the message, icon and button start to animate.
			var timeOffset = 0.36666667f;

			background.SetAlpha(0);
			spinningBg.GetComponent<Image>().SetAlpha(0);

			message.position = new Vector3(message.position.x, Screen.height + message.sizeDelta.y, message.position.z);

			packIcon.localScale = Vector3.zero;
			largeTick.localScale = new Vector3(0, 1, 1);
			continueBtn.localScale = Vector3.zero;

			var sequence = DOTween.Sequence();
			sequence.Insert(0, background.DOFade(0.8f, 0.5f));
			sequence.Insert(0, spinningBg.GetComponent<Image>().DOFade(1, 0.6666667f));
			sequence.Insert(timeOffset, message.DOMoveY(message_finaltPosY, 0.3f).SetEase(Ease.OutQuint));
			sequence.Insert(timeOffset, packIcon.DOScale(1, 1.2f).SetEase(AnimationUtil.ShowPackImageSpringFunction));
			sequence.Insert(timeOffset, continueBtn.DOScale(1, 0.6f).SetEase(AnimationUtil.ShowPackCompleteContinueButtonSpringFunction));
			// The tick starts at 0.3667 + 1.0667 ≈ 1.43 s, shortly before the icon spring ends at
			// about 1.57 s.
			sequence.Insert(timeOffset + 1.0666667f, largeTick.DOScaleX(1, 0.25f).SetEase(Ease.OutQuint));

			// The background spin runs outside the sequence and turns 180 degrees every 5 seconds,
			// without end.
			spinningBg.DORotate(new Vector3(0, 0, -180), 5, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
			sequence.Play();

			SoundManager.Instance.PlaySound(sounds.main);
		}

		public void OnClickContinue()
		{
			this.controller.OnPackCompleteContinue();
		}
	}
}
