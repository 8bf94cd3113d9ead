// Stand-in for Fabric Crashlytics and Answers (Fabric.Crashlytics, Fabric.Answers): each call is one
// Debug.Log line; Crashlytics.Log prints the message itself.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message) => Debug.Log(message);
        public static void SetKeyValue(string key, string value) => Debug.Log("[Crashlytics] key " + key + "=" + value);
        public static void SetUserIdentifier(string identifier) => Debug.Log("[Crashlytics] user " + identifier);
        /// <summary>
        /// The stack trace argument is dropped here, while Crashlytics records it with the
        /// exception.
        /// </summary>
        public static void RecordCustomException(string name, string reason, string stackTraceString)
            => Debug.Log("[Crashlytics] exception " + name + ": " + reason);
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
            => Debug.Log("[Answers] " + eventName + string.Concat((customAttributes ?? new Dictionary<string, object>()).Select(kv => " " + kv.Key + "=" + kv.Value)));
    }
}
