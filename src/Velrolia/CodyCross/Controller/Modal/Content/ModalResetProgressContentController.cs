/*
 * Resets player progress after the reset button is held for three seconds, filling a progress bar
 * while it is held. Once the bar is full, the component plays a success animation, then hides the
 * buttons and asks the player service to reset. SetAlertReference must be called before that
 * point, because the result closes the alert.
 */
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Coroutine;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Modal.Content
{
    public class ModalResetProgressContentController : MonoBehaviour
    {
        [SerializeField] private Image ProgressBar;
        [SerializeField] private GameObject ButtonHolder;

        private AlertModalController AlertController;

        private bool ResetDone;

        private const float HOLD_DOWN_TIME = 3f;

        #region fields and properties
        public bool ResetButtonPressed { get; set; }
        #endregion

        void Update()
        {
            if (ResetDone)
            {
                return;
            }
            // Each frame adds deltaTime divided by three. At 60 fps the bar grows about 0.0056 per
            // frame and fills in three seconds; releasing early drops it back to 0.
            if (ResetButtonPressed && ProgressBar.fillAmount <= 1)
            {
                ProgressBar.fillAmount += Time.deltaTime / HOLD_DOWN_TIME;
            }
            else if (ProgressBar.fillAmount < 1)
            {
                ProgressBar.fillAmount = 0;
            }

            if (ProgressBar.fillAmount >= 1)
            {
                var anim = GetComponent<Animator>();
                anim.Play("reset_progress_successful");
                StartCoroutine(this.RunDelayed(anim.GetCurrentAnimatorStateInfo(0).length, () =>
                {
                    ButtonHolder.gameObject.SetActive(false);
                    ResetProgress();
                }));
                // Set immediately so the reset is triggered only once, even though the delayed
                // step runs later.
                ResetDone = true;
            }
        }

        private void ResetProgress()
        {
            PlayerService.ResetarProgresso(success =>
            {
                if (success)
                {
                    GameManager.Instance.Restart();
                    AlertController.Hide();
                }
                else
                {
                    AlertController.Hide();
                    AlertModalManager.Instance.ShowNoInternetModal(() => { });
                }
            });
        }

        #region setters
        public void SetAlertReference(AlertModalController alertController)
        {
            this.AlertController = alertController;
        }
        #endregion
        #region external fade
        /// <summary>
        /// Moving objects under ButtonHolder makes them disappear along with it when the reset
        /// starts; their world positions are kept.
        /// </summary>
        public GameObject AddToFadeOut(params GameObject[] children)
        {
            foreach (var t in children)
            {
                t.transform.SetParent(ButtonHolder.transform, true);
            }

            return ButtonHolder;
        }
        #endregion
    }
}
