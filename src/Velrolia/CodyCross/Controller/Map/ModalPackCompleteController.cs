/*
 * Runs the world-complete modal through an Animator: Show sets the name, hides the thumbnail and
 * fires the Show trigger, and Hide fires the Hide trigger. State-exit behaviours on the animator
 * call back into it. OnShown fades the thumbnail in when Init supplied a sprite. OnHidden moves to
 * the next world if Continue was pressed, then deactivates the object. Init must run first so
 * share and continue can reach the map controller.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Controller.Map
{
	public class ModalPackCompleteController : BackableMonoBehaviour
    {
		public Text WorldNameLabel;
		public Image WorldThumbImage;

		public float WorldFadeinDuration = 0.3f;

		private MapSceneController mapSceneController;

		public void Init(MapSceneController controller, Sprite shareImage)
        {
			mapSceneController = controller;
			WorldThumbImage.sprite = shareImage;
		}

        private void OnDestroy()
        {
            mapSceneController = null;
            WorldThumbImage.sprite = null;
            WorldThumbImage = null;
        }

		private bool GoToNextWorld;

        // === BackableMonoBehaviour

        public override ContextPriority Priority {
			get {
				return ContextPriority.INTERNAL;
			}
		}

		public void Show(int worldNumber, string worldName)
		{
			base.Show();
			this.WorldNameLabel.text = worldName;
			this.WorldThumbImage.enabled = false;
			gameObject.SetActive(true);

			GetComponent<Animator>().SetTrigger("Show");
		}

		public override void Hide()
		{
			base.Hide();
			GetComponent<Animator>().SetTrigger("Hide");
		}

		public override void OnBack()
		{
            this.Hide();
        }

        // === BackableMonoBehaviour

        public void SetImageForShare (Sprite image)
		{
		}

		public void OnShareClick()
        {
            AnalyticsService.ShareWorldCompleteBt();

            this.mapSceneController.SharePackComplete();
        }

		public void OnContinueClick()
        {
			// Read in OnHidden once the hide animation ends, so navigation waits for the animation
			// to finish.
			GoToNextWorld = true;
			this.Hide();
		}

		public void OnCloseClick()
        {
			this.Hide();
		}

        // ==== Event Handlers =====

        public void OnShown()
        {
			if(this.WorldThumbImage.sprite != null)
				StartCoroutine(FadeInWorld());
		}

		public void OnHidden()
		{
			if (GoToNextWorld)
            {
				mapSceneController.GoToNextWorld();
			}

			gameObject.SetActive(false);
		}

		/// <summary>
		/// Each frame sets alpha to elapsed time over the duration; at 0.3 s and about 60 fps that
		/// is roughly 18 steps. A duration of 0 skips the loop entirely.
		/// </summary>
		private IEnumerator FadeInWorld()
		{
			float totalFadeTime = 0;
			this.WorldThumbImage.enabled = true;
			Color color = this.WorldThumbImage.color;
			color.a = 0;
			this.WorldThumbImage.color = color;
			while (totalFadeTime < this.WorldFadeinDuration)
			{
				totalFadeTime += Time.deltaTime;
				color.a = totalFadeTime / this.WorldFadeinDuration;
				this.WorldThumbImage.color = color;
				yield return null;
			}
			// The last step can overshoot (0.31 s elapsed gives 1.03), so alpha is pinned to
			// exactly 1.
			color.a = 1;
			this.WorldThumbImage.color = color;
		}
	}
}
