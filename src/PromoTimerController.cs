/*
 * Shows a countdown to a stored end time in a UI text and refreshes it every half second from a
 * coroutine. StartTimer can be called before Start: it then only builds the coroutine, and Start
 * runs it once the object is live.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PromoTimerController : MonoBehaviour
{
    [SerializeField]
    private Text TimerLbl;

    private DateTime EndTime;

    private IEnumerator updateCoroutine;

    private bool hasGOStarted;

    void Start()
    {
        hasGOStarted = true;

        if (updateCoroutine != null)
        {
            StartCoroutine(updateCoroutine);
        }
    }

    public void StartTimer(DateTime endTime)
    {
        if (updateCoroutine != null)
        {
            StopTimer();
        }

        EndTime = endTime;

        updateCoroutine = UpdateTimer();

        if (hasGOStarted)
        {
            StartCoroutine(updateCoroutine);
        }
    }

    public void StopTimer()
    {
        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            TimeSpan delta = EndTime - DateTime.Now;

            if (delta < TimeSpan.Zero)
            {
                delta = TimeSpan.Zero;
            }

            // Days are folded into the hours field, so it can go past 23. For example, 1 day 2 h 5
            // min 9 s shows as 26:05:09, and a passed end time shows 0:00:00.
            TimerLbl.text = (delta.Days * 24 + delta.Hours) + ":" + delta.Minutes.ToString("00") + ":" + delta.Seconds.ToString("00");

            yield return new WaitForSeconds(0.5f);
        }
    }
}
