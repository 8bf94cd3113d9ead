/*
 * Keeps one loading overlay that is created on first access to Instance, starts hidden and
 * survives scene loads. Show and Hide switch its active state and also call the base class.
 */
using System.Collections;
using UnityEngine;
using Velrolia.CodyCross.Util;
using TMPro;

namespace Velrolia.CodyCross.Controller.Loading
{
    public class OverlayController : BackableMonoBehaviour
    {
        private static OverlayController _instance;

        public static OverlayController Instance
        {
            get
            {
                // Created lazily through GameManager.InstantiateOverlay; DontDestroyOnLoad keeps
                // the same object across scene loads.
                if (_instance == null)
                {
                    var resource = GameManager.Instance.InstantiateOverlay();
                    _instance = resource.GetComponent<OverlayController>();
                    _instance.gameObject.SetActive(false);
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        public override ContextPriority Priority { get { return ContextPriority.PRELOADER; } }

        public void Show(string owner = "UNKNOWN")
        {
            base.Show();
            gameObject.SetActive(true);
        }

        public void Hide(string owner = "UNKNOWN")
        {
            base.Hide();
            gameObject.SetActive(false);
        }

        public void HideDelayed(float time, string owner = "UNKNOWN")
        {
            StartCoroutine(HideDelayedCoroutine(time));
        }

        private IEnumerator HideDelayedCoroutine(float time)
        {
            // Hide runs after the WaitForSeconds delay, which is measured in scaled game time.
            yield return new WaitForSeconds(time);
            Hide();
        }

        public bool IsOpen()
        {
            // Reports activeSelf, which Show and Hide toggle.
            return gameObject.activeSelf;
        }

        public override void OnBack()
        {
        }
    }
}
