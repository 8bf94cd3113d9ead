/*
 * Fills one achievement row from a Domain.Achievement with its texts, a badge sprite loaded
 * asynchronously and faded in, a background sprite chosen by the row's position, and whichever of
 * claim button, checkmark or progress bar fits its state. Setup must run before OnClaim, because
 * both UpdateCell and OnClaim read the stored Achievement. OnClaim hides the button and shows a
 * spinner while AchievementService claims the reward. Its callback then stores the returned
 * achievement and redraws the row, or shows a no-internet modal when nothing comes back.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal
{
	public class AchievementItemController : MonoBehaviour
	{
		/// <summary>
		/// Background sprites for rows: alternating rows use Middle1 and Middle2, and the last row
		/// uses End1 or End2 so it matches the parity of the row above it.
		/// </summary>
		[Serializable]
		public struct CellSprite
		{
			public Sprite CellStart;

			public Sprite CellMiddle1;

			public Sprite CellMiddle2;

			public Sprite CellEnd1;

			public Sprite CellEnd2;
		}

		public Image Badge;

		public Text Name;

		public Text Description;

		public Text Reward;

		public Image Background;

		[Header("Cell Sprites")]
		public CellSprite AchievementCellSprites;

		[Header("Context: Loading")]
		public Image LoadingSpinner;

		[Header("Context: In Progress")]
		public GameObject ProgressBarHolder;

		public Image ProgressBar;

		public Text ProgressText;

		[Header("Context: Claimable")]
		public Button ClaimButton;

		[Header("Context: Claimed")]
		public Image ClaimedCheckmark;

		public Image ClaimedBubble;

		public Text ClaimedValue;

		/// <summary>
		/// The achievement currently shown; replaced by the returned copy after a successful claim.
		/// </summary>
		private Domain.Achievement Achievement;

		public void Setup(Domain.Achievement achievement, int index, int cellCount)
		{
			// The badge starts fully transparent so nothing shows until LoadBadgeResource has the
			// sprite and fades alpha back to 1.
			Color color = Badge.color;
			color.a = 0f;
			Badge.color = color;
			// The menu keeps only achievements with an entry in this sprite table, so this lookup
			// has a key to find.
			base.StartCoroutine(LoadBadgeResource(ResourcesHash.Sprite.Achievements[achievement.Identificador]));
			Name.text = achievement.Nome;
			Description.text = achievement.Descricao;
			Reward.text = achievement.CoinsReward.ToString();
			Achievement = achievement;
			// Must follow the assignment above, since UpdateCell reads Achievement.
			UpdateCell();
			SetupBackground(index, cellCount);
		}

		private IEnumerator LoadBadgeResource(string res)
		{
			ResourceRequest request = Resources.LoadAsync<Sprite>(res);
			// Yielding the request resumes the coroutine once the asynchronous load has finished.
			yield return request;
			Badge.sprite = (request.asset as Sprite);
			Badge.DOFade(1f, 0.4f);
		}

		private void SetupBackground(int index, int cellCount)
		{
			// Example with 5 rows: indices 0 to 4 get Start, Middle1, Middle2, Middle1, End1; with
			// 4 rows the odd last index 3 gets End2. A single row gets Start, because index 0 is
			// checked first.
			if (index == 0)
			{
				Background.sprite = AchievementCellSprites.CellStart;
			}
			else if (index % 2 == 1)
			{
				if (index == cellCount - 1)
				{
					Background.sprite = AchievementCellSprites.CellEnd2;
				}
				else
				{
					Background.sprite = AchievementCellSprites.CellMiddle1;
				}
			}
			else if (index == cellCount - 1)
			{
				Background.sprite = AchievementCellSprites.CellEnd1;
			}
			else
			{
				Background.sprite = AchievementCellSprites.CellMiddle2;
			}
			// Only the last row on tablets gets a fixed preferred height, which assumes the prefab
			// carries a LayoutElement.
			if (index == cellCount - 1 && Device.IsTablet)
			{
				Background.GetComponent<LayoutElement>().preferredHeight = 126f;
			}
		}

		/// <summary>
		/// Claimable wins over Claimed, which wins over progress; if none applies the current
		/// visibility is left unchanged.
		/// </summary>
		private void UpdateCell()
		{
			if (Achievement.Claimable)
			{
				ClaimButton.gameObject.SetActive(true);
				ClaimedCheckmark.gameObject.SetActive(false);
				ProgressBarHolder.SetActive(false);
			}
			else if (Achievement.Claimed)
			{
				ClaimButton.gameObject.SetActive(false);
				ClaimedCheckmark.gameObject.SetActive(true);
				ProgressBarHolder.SetActive(false);
			}
			else if (Achievement.Meta != 0)
			{
				ClaimButton.gameObject.SetActive(false);
				ClaimedCheckmark.gameObject.SetActive(false);
				ProgressBarHolder.SetActive(true);
				ProgressBar.fillAmount = (float)Achievement.Progresso / (float)Achievement.Meta;
				ProgressText.text = string.Concat(Achievement.Progresso, " ", ProgressText.text, " ", Achievement.Meta);
			}
		}

		public void OnClaim()
		{
			SoundManager.Instance.PlayClickSound();
			LoadingSpinner.gameObject.SetActive(true);
			// Hiding the button at once stops a second claim while the request is pending.
			ClaimButton.gameObject.SetActive(false);
			AnalyticsService.AchievementsCollected(Achievement.Id.ToString(), Achievement.Identificador);
			AchievementService.ClaimReward(Achievement.Id, delegate(Domain.Achievement updatedAchievement)
			{
				LoadingSpinner.gameObject.SetActive(false);
				// A null result is treated as a connection failure, and the old Achievement is
				// kept.
				if (updatedAchievement != null)
				{
					Achievement = updatedAchievement;
					ClaimedBubble.gameObject.SetActive(true);
					ClaimedValue.text = "+" + Achievement.CoinsReward;
				}
				else
				{
					AlertModalManager.Instance.ShowNoInternetModal(delegate
					{
					});
				}
				// Runs on both paths, so after a failure a still-claimable achievement gets its
				// button back, and the top menu counters refresh either way.
				UpdateCell();
				GameManager.Instance.UpdateMenuTopAchievements();
				GameManager.Instance.UpdateMenuTopTokens();
			});
		}
	}
}
