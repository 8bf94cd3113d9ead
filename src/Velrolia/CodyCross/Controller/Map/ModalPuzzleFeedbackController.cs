/*
 * Collects a one-choice difficulty rating from three toggles in a ToggleGroup. OnSelected makes
 * the send button interactable only while a toggle is on, and Show runs it first so the button
 * matches toggles left from an earlier showing. OnSend maps the active toggle to one of the index
 * constants, reports it through PlayerService, passes it to the optional callback and hides the
 * modal.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Extensions;

namespace Velrolia.CodyCross.Controller.Map
{
    public class ModalPuzzleFeedbackController : BackableMonoBehaviour
    {
		[Space(10)]
		[SerializeField]
		private ToggleGroup FeedbackOptions;

		[Space(10)]
        [SerializeField]
        private Toggle OptionEasier;
        [SerializeField]
        private Toggle OptionHarder;
        [SerializeField]
        private Toggle OptionOk;

		[Space(10)]
		[SerializeField]
		private Image SendButtonImg;
		[SerializeField]
		private Text SendText;
		[SerializeField]
		private Text SendShadowText;

		/// <summary>
		/// Optional; it receives the same value that is sent to PlayerService.
		/// </summary>
		private System.Action<int> callback;

		public const int EASIER_INDEX = 0;
		public const int HARDER_INDEX = 1;
		public const int OK_INDEX = 2;

		// ==== Velrolia.CodyCross.Controller.Modal.BackableMonoBehaviour

        public override ContextPriority Priority
        {
            get { return ContextPriority.INTERNAL; }
        }

        public void Show(System.Action<int> callback)
        {
			OnSelected (); // Force Button update
            this.callback = callback;
			gameObject.SetActive(true);
        }

		public override void Hide()
        {
            base.Hide();
			
			gameObject.SetActive(false);
		}

		// ==== Click Events 

		public void OnSelected()
        {
			// With a selection the button is fully opaque and clickable; without one it is made
			// non-interactable and its texts are dimmed to 0.4 or 0.2 alpha.
			if (FeedbackOptions.AnyTogglesOn ()) {
				SendButtonImg.color = ColorExtension.FromHexWithAlpha(new Color(), 0xFFFFFFFF);
				SendButtonImg.GetComponent<Button>().interactable = true;
				SendText.SetAlpha(1);
				SendText.GetComponent<Outline>().SetAlpha(1);
				SendShadowText.SetAlpha(1);
				SendShadowText.GetComponent<Outline>().SetAlpha(1);
            } else     {
				SendButtonImg.color = ColorExtension.FromHexWithAlpha(new Color(), 0xD8EEFFCC);
				SendButtonImg.GetComponent<Button>().interactable = false;
				SendText.SetAlpha(0.4f);
				SendText.GetComponent<Outline>().SetAlpha(0.2f);
				SendShadowText.SetAlpha(0.2f);
				SendShadowText.GetComponent<Outline>().SetAlpha(0.2f);
			}
		}

		public void OnSend()
        {
			// Stays -1 when no active toggle matches any of the three options.
			int feedbackStatus = -1;
			if (    FeedbackOptions.ActiveToggles().FirstOrDefault() == OptionEasier    ) {
				feedbackStatus = EASIER_INDEX;
			} else if (   FeedbackOptions.ActiveToggles().FirstOrDefault() == OptionHarder   ) {
				feedbackStatus = HARDER_INDEX;
			} else if (    FeedbackOptions.ActiveToggles().FirstOrDefault() == OptionOk   ) {
				feedbackStatus = OK_INDEX;
			}

			PlayerService.ResponderModalFeedback (feedbackStatus);
			if (this.callback != null)
				this.callback(feedbackStatus);
			Hide();
		}
        

	}
}
