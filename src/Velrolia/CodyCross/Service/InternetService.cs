/*
 * Tracks whether the device can reach a check URL, and notifies listeners through
 * OnInternetStatusChanged only when the state really changes. One persistent object is kept in
 * Instance. CheckInternetNow makes one request and reports the result to a callback; on failure it
 * calls StartCheckInternetRoutine. That routine marks the state NOT_OK and polls until a request
 * succeeds or the try limit is reached, ending in OK or TIMED_OUT. The check URL comes from global
 * settings when one is set there, otherwise from a built-in default.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Velrolia.CodyCross.Service
{
    public class InternetService : MonoBehaviour
    {
        public static InternetService Instance { get; private set; }

        #region State and Events

        public enum InternetState
        {
            OK = 0,
            NOT_OK = 1,
            TIMED_OUT = 2
        }

        private InternetState _state { get; set; }
        public InternetState State
        {
            get
            {
                return _state;
            }

            // Assigning the current value again raises no event. For example, NOT_OK to NOT_OK
            // stays silent, while NOT_OK to OK notifies.
            private set
            {
                if (_state == value)
                    return;

                _state = value;

                if (OnInternetStatusChanged != null)
                    OnInternetStatusChanged(this, new InternetStatusChangedEventArgs { State = _state });
            }
        }

        public class InternetStatusChangedEventArgs : EventArgs
        {
            public InternetState State { get; set; }
        }

        public event EventHandler<InternetStatusChangedEventArgs> OnInternetStatusChanged;

        private bool CheckingInternet { get; set; }

        #endregion

        #region Properties and Methods

        public bool DebugLog;

        /// <summary>
        /// The first instance starts in OK by writing the backing field directly, so no event
        /// fires. Later duplicates destroy their own object.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                _state = InternetState.OK;
                Instance = this;
            }
            else if (Instance != this)
                Destroy(gameObject);

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// CheckingInternet stops a second call from starting another polling loop while one runs.
        /// Setting NOT_OK here notifies listeners if the state was OK or TIMED_OUT.
        /// </summary>
        public void StartCheckInternetRoutine()
        {
            if (CheckingInternet)
                return;

            CheckingInternet = true;
            State = InternetState.NOT_OK;
            StartCoroutine(CheckInternetCoroutine(GetInternetCheckUrl()));
        }

        /// <summary>
        /// Checks if there is an internet connection and returns it in a callback.
        /// </summary>
        /// <param name="callback">Callback to call after checking the internet connection</param>
        public void CheckInternetNow(Action<bool> callback = null)
        {
            StartCoroutine(CheckInternetNowCoroutine(GetInternetCheckUrl(), callback));
        }

        IEnumerator CheckInternetNowCoroutine(string internetCheckUrl, Action<bool> callback)
        {
            using (WWW www = new WWW(internetCheckUrl))
            {
                yield return www;

                if (www.error != null)
                {
                    StartCheckInternetRoutine();
                    if (callback != null)
                        callback(false);
                }
                else
                {
                    State = InternetState.OK;
                    if (callback != null)
                        callback(true);
                }
            }
        }

        string GetInternetCheckUrl()
        {
            string internetCheckUrl = "https://google.com/generate_204";
            Domain.GlobalSettings settings = ConfigService.GetGlobalSettings();
            if (settings != null && !string.IsNullOrEmpty(settings.InternetCheckUrl))
            {
                internetCheckUrl = settings.InternetCheckUrl;
            }

            return internetCheckUrl;
        }

        /// <summary>
        /// Returns whether the last known internet state is OK.
        /// </summary>
        public bool HasInternet()
        {
            return State == InternetState.OK;
        }

        IEnumerator CheckInternetCoroutine(string internetCheckUrl)
        {
            float waitTime = 5.0f;
            WaitForSeconds wait = new WaitForSeconds(waitTime);
            int tries = 0, maxTries = 30;

            // The loop also ends early if another path, such as CheckInternetNow, sets the state
            // to OK. At most 30 requests run, each followed by a 5 second wait unless it succeeds,
            // so a fully failed run lasts at least 150 seconds.
            while (State != InternetState.OK && tries < maxTries)
            {
                ++tries;
                using (WWW www = new WWW(internetCheckUrl))
                {
                    yield return www;

                    if (www.error == null)
                    {
                        State = InternetState.OK;
                        break;
                    }
                }

                yield return wait;
            }

            // TIMED_OUT is set only when the tries ran out. The flag is then cleared so a new
            // routine can start.
            if (State != InternetState.OK && tries >= maxTries)
            {
                State = InternetState.TIMED_OUT;
            }

            CheckingInternet = false;
        }

        #endregion
    }
}
