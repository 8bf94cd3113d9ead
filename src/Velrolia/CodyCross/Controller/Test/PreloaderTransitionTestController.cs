/*
 * Plays the preloader's next-world and previous-world transitions from two centred buttons. Show
 * is given a callback that starts a coroutine on this object; the coroutine waits two seconds and
 * then hides the preloader, so the transition stays up for at least that long after the callback.
 */
using UnityEngine;
using System.Collections;
using Velrolia.CodyCross.Controller.Loading;

namespace Velrolia.CodyCross.Controller.Test
{
    public class PreloaderTransitionTestController : MonoBehaviour {

        private float BUT_WIDTH = 200;
        private float BUT_HEIGHT = 50;

        void OnGUI ()
        {
            // Buttons are centred horizontally at 15% of the screen height, and the second sits 60
            // pixels lower (50 of height plus a 10-pixel gap).
            if(GUI.Button(new Rect(Screen.width/2 - BUT_WIDTH/2, Screen.height*0.15f, BUT_WIDTH, BUT_HEIGHT), "Next World Transition"))
            {
                PreloaderController.Instance.Show(PreloaderController.LoadMode.NEXT_WORLD, delegate
                {
                    // The coroutine runs on this MonoBehaviour, so disabling or destroying it
                    // before the two seconds pass stops Hide from being called.
                    StartCoroutine(WaitForReady());
                },0f, true);
            }
            
            if(GUI.Button(new Rect(Screen.width/2 - BUT_WIDTH/2, Screen.height*0.15f + BUT_HEIGHT + 10, BUT_WIDTH, BUT_HEIGHT), "Prev World Transition"))
            {
                PreloaderController.Instance.Show(PreloaderController.LoadMode.PREV_WORLD, delegate
                {
                    StartCoroutine(WaitForReady());
                },0f, true);
            }
        }
        
        private IEnumerator WaitForReady()
        {
            // WaitForSeconds counts scaled time, so with Time.timeScale at zero the preloader
            // would stay up.
            yield return new WaitForSeconds(2);

            PreloaderController.Instance.Hide(null);
        }

    }
}
