// Stand-in for Firebase (Firebase, .Analytics, .Messaging): dependencies are always available, each
// analytics event is one Debug.Log line, and no push message or token ever arrives.
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static Task FixDependenciesAsync() => Task.CompletedTask;
    }
}

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        internal readonly string name, value;
        /// <summary>
        /// Only the string form exists here, while Firebase's Parameter also takes long and double
        /// values.
        /// </summary>
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
            => Debug.Log("[Firebase] " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseNotification
    {
        public string Title { get; } public string Body { get; } public string Icon { get; } public string Sound { get; }
    }
    public sealed class FirebaseMessage { public FirebaseNotification Notification { get; } }
    public sealed class MessageReceivedEventArgs : EventArgs { public FirebaseMessage Message { get; } }
    public sealed class TokenReceivedEventArgs : EventArgs { public string Token { get; } }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
