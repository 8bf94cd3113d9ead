/*
 * Drives one puzzle button inside a pack. Init stores the puzzle id and index, applies the locked
 * or unlocked look, and then sets the progress bar, tick and try-me label from the progress
 * values. Clicks go back to the pack scene controller with the stored id, index and lock state.
 * The other methods run DOTween animations that show the button, pop in the tick and fade into the
 * unlocked look.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Velrolia.CodyCross.Extensions;
using Velrolia.CodyCross.Util.Animation;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
	public class PackInternoButton : MonoBehaviour
	{
		private PuzzlePackSceneController packSceneController;

		[Header("Button States")]
		[SerializeField]
		private Sprite InteractibleStateSprite;
		[SerializeField]
		private Sprite LockedStateSprite;

		[Header("Refs")]
		[SerializeField]
		private Image ButtonImage;
		[SerializeField]
		private Text LevelLabel;
		[SerializeField]
		private GameObject ProgressBarHolderGO;
		[SerializeField]
		private GameObject TickGO;
		[SerializeField]
		private GameObject TryMeLabelGO;

		[Header("SFX")] public PackInternoButtonSounds sounds;
		[Serializable] public struct PackInternoButtonSounds { public AudioClip ShowTick; }

		[SerializeField]
		private Color InteractibleStateFontColor = ColorExtension.FromHexWithAlpha(new Color(), 0x154FF);

		[SerializeField]
		private Color LockedStateFontColor = Color.white;

		private Guid PuzzleGuid { get; set; }
		private int PuzzleIndex { get; set; }
		private bool Locked { get; set; }

		public void Init(PuzzlePackSceneController controller, Guid puzzleId, int puzzleIndex, int level, float progress, bool complete, bool shouldTry, bool unLocked)
		{
			packSceneController = controller;
			PuzzleGuid = puzzleId;
			LevelLabel.text = level.ToString();
			PuzzleIndex = puzzleIndex;

			if (unLocked) {
				SetUnlocked();
			} else {
				SetLocked();
			}

			// SetUnlocked or SetLocked runs first, but these lines then set the bar, tick and
			// try-me label whatever the lock state, so they decide what stays visible. The bar
			// shows only on an incomplete puzzle whose progress is strictly between 0 and 1.
			if (!complete && progress != 1 && progress != 0) {
				ProgressBarHolderGO.SetActive(true);

				// Progress is rounded down to steps of 5%, with a minimum of one step. For
				// example, 0.37 gives 7 and a fill of 0.35, while 0.03 gives 0, which is raised to
				// 1 for a fill of 0.05.
				int progressBarValue = (int)(progress * 100 / 5f);
				if (progressBarValue == 0) {
					progressBarValue = 1;
				}

				// The fill Image must be the first child of the holder.
				ProgressBarHolderGO.GetComponent<RectTransform>().GetChild(0).GetComponent<Image>().fillAmount = progressBarValue / 20f;
			} else {
				ProgressBarHolderGO.SetActive(false);
			}

			TickGO.SetActive(complete);
			TryMeLabelGO.SetActive(shouldTry && progress == 0 && !complete);
		}

		private void SetUnlocked()
		{
			Locked = false;
			LevelLabel.color = InteractibleStateFontColor;
			ButtonImage.sprite = InteractibleStateSprite;
			TryMeLabelGO.SetActive(false);
		}

		private void SetLocked()
		{
			Locked = true;
			LevelLabel.color = LockedStateFontColor;
			ButtonImage.sprite = LockedStateSprite;
			ProgressBarHolderGO.SetActive(false);
			TickGO.SetActive(false);
			TryMeLabelGO.SetActive(false);
		}

		public void OnClick()
		{
			packSceneController.OnClickPuzzleButton(PuzzleGuid, PuzzleIndex, Locked);
		}

		public void Hide()
		{
			GetComponent<RectTransform>().localScale = Vector3.zero;
		}

		public void ShowAnimated()
		{
			GetComponent<RectTransform>().DOScale(1, 0.5f).SetEase(AnimationUtil.ShowTickSpringFunction);
		}

		public void HideTick()
		{
			TickGO.SetActive(false);
		}

		/// <summary>
		/// The tick starts at zero scale and bounces in between 0.5s and 1s. The sound plays at
		/// 0.6s, and callback runs only once the whole sequence has ended.
		/// </summary>
		public void ShowTick(Action callback)
		{
			TickGO.SetActive(true);

			RectTransform tickGORect = TickGO.GetComponent<RectTransform>();
			tickGORect.localScale = Vector3.zero;

			Sequence sequence = DOTween.Sequence();
			sequence.Insert(.5f, tickGORect.DOScale(1,.5f).SetEase(Ease.OutBounce));
			sequence.InsertCallback(.6f, () => { SoundManager.Instance.PlaySound(sounds.ShowTick); });
			sequence.OnComplete(() =>
			{
				callback.Invoke();
			});

			sequence.Play();
		}

		public void AnimarUnlock()
		{
			// Needs a CanvasGroup on this object. SetUnlocked runs while the button is fully faded
			// out, so the sprite and colour swap is hidden, and then the button fades back in over
			// 0.5s.
			CanvasGroup linkCanvas = GetComponent<CanvasGroup>();

			Sequence sequence = DOTween.Sequence();
			sequence.Append(linkCanvas.DOFade(0, 0.5f)).AppendCallback(SetUnlocked).Append(linkCanvas.DOFade(1, 0.5f));

		}


	}
}
