/*
 * Shows a modal listing newly added puzzle packs. Show logs an analytics event, rebuilds the pack
 * list from scratch, fades the panel in over 0.5 s and picks the title and button texts by
 * subscription status. Hide fades it out, restores alpha and deactivates it. The check-it-out
 * button logs another event and loads the pack collection scene in single mode, replacing the
 * current scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Service;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Util.Localizable;

namespace Velrolia.CodyCross.Controller.Map
{
	public class ModalNewPacks : BackableMonoBehaviour
	{
		[SerializeField]
		private Transform PacksContainer;
		[SerializeField]
		private ModalNewPacksPack ModalNewPacksPackPrefab;
		[SerializeField]
		private Text TitleText; // modal_weekly_update_title   or  modal_weekly_update_title_subscribers
		[SerializeField]
		private Text CheckItButtonText; // modal_weekly_update_button  or  modal_weekly_update_button_subscribers

		public override ContextPriority Priority {
			get {
				return ContextPriority.MODAL;
			}
		}

		public bool Opened { get; private set; }

		public void Show(ModalNovosPacks modal)
		{
            AnalyticsService.FullSubsModalWeeksUpdateAppeared();

			this.Show();

			Opened = true;

			// Old entries are cleared first so repeated shows don't stack lists; Unity defers
			// Destroy to the end of the frame, so the loop's walk over the children is not
			// disturbed.
			foreach (Transform t in this.PacksContainer)
			{
				Destroy(t.gameObject);
			}

			// One entry per pack, in the order the modal data lists them.
			foreach (ModalNovosPacksPack pack in modal.Packs)
			{
				ModalNewPacksPack newPack = Instantiate<ModalNewPacksPack>(this.ModalNewPacksPackPrefab, this.PacksContainer);

				newPack.Init(pack);
			}

			// Alpha drops to 0 before the fade so it always starts from transparent.
			this.GetComponent<CanvasGroup>().alpha = 0;

			this.GetComponent<CanvasGroup>().DOFade(1, 0.5f);

			// Change Labels if Subscriber and if Not subscriber.
			if (PlayerService.GetPlayer().IsSubscriber())
			{
				TitleText.text = Localizable.GetTranslation("modal_weekly_update_title_subscribers");
				CheckItButtonText.text = Localizable.GetTranslation("modal_weekly_update_button_subscribers");
			}
			else
			{
				TitleText.text = Localizable.GetTranslation("modal_weekly_update_title");
				CheckItButtonText.text = Localizable.GetTranslation("modal_weekly_update_button");
			}

			this.gameObject.SetActive(true);
		}

		public override void Hide()
		{
			base.Hide();

			Opened = false;

			this.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(delegate
			{
				this.GetComponent<CanvasGroup>().alpha = 1; // Reverte o fade depois para ser mais rapido.
				this.gameObject.SetActive(false);
			});
		}

		public void OnClickClose()
		{
			this.Hide();
		}
		public void OnCheckItOutClick()
		{
			AnalyticsService.FullSubsModalWeeksUpdateTry();

			GameManager.Instance.LoadScene(new PuzzlePackCollectionSceneData(), LoadSceneMode.Single, false);
		}

	}
}
