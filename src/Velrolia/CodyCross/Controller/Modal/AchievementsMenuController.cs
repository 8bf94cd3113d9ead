/*
 * Builds the achievements list shown in the modal. On Start it asks AchievementService to refresh,
 * then, if the modal is still open, creates one row per achievement, one row per frame, and
 * finally fades the spinner out and the list in. The local list is filtered and ordered by
 * OrderId. Each row receives its index and the total count so it can choose its background.
 */
using DG.Tweening;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Modal
{
	public class AchievementsMenuController : ModalMenuContentController
	{
		public GameObject AchievementItemPrefab;

		public GameObject TabletAchievementItemPrefab;

		public GameObject LoadingSpinner;

		public CanvasGroup AchievementItemHolder;

		private void Start()
		{
			BuildAchievements();
		}

		private void BuildAchievements()
		{
			// Builds from the local list whether or not the update succeeded. The null check uses
			// Unity's overloaded equality, which is true once the object is destroyed, so a closed
			// menu starts no coroutine.
			AchievementService.Update(delegate(bool success)
			{
				if (ModalMenuManager.Instance.Opened && !(base.gameObject == null))
				{
					StartCoroutine(InstantiateAchievementItemsCoroutine());
				}
			});
		}

		private IEnumerator InstantiateAchievementItemsCoroutine()
		{
			int worldsForCurrentLanguage = LanguageService.GetNumberOfWorlds();
			// Matches identifiers such as achievement.world.[7] and captures the digits.
			Regex worldAchievementMatcher = new Regex("^achievement\\.world\\.\\[([0-9]+)\\]$");
			System.Collections.Generic.List<Domain.Achievement> achievements = AchievementService.ListLocal().Where(delegate(Domain.Achievement x)
			{
				// Drops two fixed identifiers, rows without a badge sprite, and world achievements
				// above the current language's world count; with 12 worlds, [12] is kept and [13]
				// dropped.
				bool notFacebook = !x.Identificador.Equals("achievement.facebookconnect") && !x.Identificador.Equals("achievement.facebookshare");
				bool hasSprite = ResourcesHash.Sprite.Achievements.ContainsKey(x.Identificador);
				bool worldAvailable = true;
				Match match = worldAchievementMatcher.Match(x.Identificador);
				if (match.Success)
				{
					// Starts false, so a matched identifier whose number fails to parse is also
					// dropped.
					worldAvailable = false;
					int worldNumber = 0;
					try
					{
						if (int.TryParse(match.Groups[1].Value, out worldNumber))
						{
							worldAvailable = worldNumber <= worldsForCurrentLanguage;
						}
					}
					catch (System.Exception e)
					{
						AnalyticsService.CrashlyticsLog("[ACHIEVEMENTMENUCONTROLLER] Couldn't parse world completed achievement with Identificador: " + x.Identificador);
						AnalyticsService.CrashlyticsCrash(e);
					}
				}
				return notFacebook && hasSprite && worldAvailable;
			}).OrderBy(x => x.OrderId).ToList();
			bool isTablet = Device.IsTablet;
			for (int i = 0; i < achievements.Count; i++)
			{
				GameObject achievementPrefab = (!isTablet) ? AchievementItemPrefab : TabletAchievementItemPrefab;
				AchievementItemController componentInstance = Object.Instantiate(achievementPrefab, AchievementItemHolder.transform, false).GetComponent<AchievementItemController>();
				componentInstance.Setup(achievements[i], i, achievements.Count);
				// Spreads instantiation over frames; the menu may be destroyed meanwhile, hence
				// the check right after the yield.
				yield return null;
				if (base.gameObject == null)
				{
					break;
				}
			}
			if (!(base.gameObject == null))
			{
				// The holder fades in only after the spinner has faded out, so the two never show
				// together.
				LoadingSpinner.GetComponent<Image>().DOFade(0f, 0.4f).OnComplete(delegate
				{
					AchievementItemHolder.DOFade(1f, 0.4f);
					LoadingSpinner.SetActive(false);
				});
			}
		}

		internal override void Unload()
		{
			base.Unload();
			// Close analytics are sent after the base unload.
			AnalyticsService.AchievementsClose();
		}
	}
}
