// Stand-in for the Flurry analytics plugin (namespace Analytics): MonoSingleton<T>.Instance puts the
// component on its own GameObject on first use; each session start, user id and event is one Debug.Log
// line. (LogEvent returns nothing: the plugin's EventRecordStatus lives in the game's assembly.)
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }
    }

    public sealed class Flurry : MonoSingleton<Flurry>
    {
        public void StartSession(string iOSApiKey, string androidApiKey) => Debug.Log("[Flurry] session started");
        public void LogUserID(string userID) => Debug.Log("[Flurry] user " + userID);
        public void LogEvent(string eventName, Dictionary<string, string> parameters)
            => Debug.Log("[Flurry] " + eventName + string.Concat(parameters.Select(kv => " " + kv.Key + "=" + kv.Value)));
    }
}
