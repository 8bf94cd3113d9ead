using System;
using System.Collections;
using UnityEngine;

namespace Velrolia.CodyCross.Util.Coroutine
{
    public static class CoroutineExtensions
    {
        /// <summary>
        /// A routine that runs action after the given seconds once it is started with
        /// StartCoroutine; stopping it first cancels the action.
        /// </summary>
        public static IEnumerator RunDelayed(this MonoBehaviour owner, float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
