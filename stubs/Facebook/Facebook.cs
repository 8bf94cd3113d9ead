// Stand-in for the Facebook SDK (Facebook.Unity) as sign-in: init succeeds, login gives a stand-in token
// for user 10000000001, graph calls answer from stand-in profiles (the user and two friends the game
// server stand-in knows) with the fields asked (picture URLs point at the game server's img/ route),
// share and invites succeed, no app link. Results come through the frame loop (Engine.Post). As the SDK
// caches its token on the device, a login stays until LogOut: a file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppInviteResult : IResult { }
    public interface IAppLinkResult : IResult { string TargetUrl { get; } }

    sealed class Result : ILoginResult, IGraphResult, IShareResult, IAppInviteResult, IAppLinkResult
    {
        public Result(Dictionary<string, object> data) { ResultDictionary = data; RawResult = System.Text.Json.JsonSerializer.Serialize(data); }
        /// <summary>
        /// Error is always null and Cancelled always false, so no call here ever fails or is
        /// cancelled, unlike the SDK, which reports both.
        /// </summary>
        public string Error => null;
        public IDictionary<string, object> ResultDictionary { get; }
        public string RawResult { get; }
        public bool Cancelled => false;
        public AccessToken AccessToken { get; set; }
        public string TargetUrl => null;
    }

    public sealed class AccessToken
    {
        internal AccessToken(string userId) { UserId = userId; TokenString = "fb-token-" + userId; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
    }

    public static class FB
    {
        internal const string UserId = "10000000001";
        static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { UserId, "Stand-In Player" }, { "10000000002", "Friend Two" }, { "10000000003", "Friend Three" }
        };

        static FB() => Engine.OnReset += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; };

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static void Answer<T>(FacebookDelegate<T> callback, Result r) where T : IResult
            => Engine.Post(() => callback?.Invoke((T)(IResult)r));

        static string SessionFile => System.IO.Path.Combine(Application.persistentDataPath, "facebook-session");

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (System.IO.File.Exists(SessionFile)) AccessToken.CurrentAccessToken = new AccessToken(System.IO.File.ReadAllText(SessionFile));
            Engine.Post(() => onInitComplete?.Invoke());
        }

        /// <summary>
        /// Empty here, while the SDK's ActivateApp logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// The permissions are ignored and no login dialog appears, so each call succeeds as user
        /// 10000000001, unlike the SDK, which asks the user.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Engine.Post(() =>
            {
                AccessToken.CurrentAccessToken = new AccessToken(UserId);
                System.IO.File.WriteAllText(SessionFile, UserId);
                var r = new Result(new Dictionary<string, object> { { "user_id", UserId }, { "access_token", AccessToken.CurrentAccessToken.TokenString } }) { AccessToken = AccessToken.CurrentAccessToken };
                callback?.Invoke(r);
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            System.IO.File.Delete(SessionFile);
        }

        // "/me?fields=...", "/<id>/picture?...&redirect=false", "me/friends?fields=...".
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The method and formData are not read, and no request leaves the device: the answer
            // is built from the local name table, not the Graph API.
            string[] parts = query.Trim('/').Split('?');
            string[] path = parts[0].Split('/');
            string id = path[0] == "me" ? UserId : path[0];
            string fieldList = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).Select(p => p.Substring(7)).FirstOrDefault() : null;
            string[] fields = (fieldList ?? "id,name").Split(',').Select(f => f.Split('.')[0]).ToArray();
            Dictionary<string, object> data;
            if (path.Length > 1 && path[1] == "picture") data = new Dictionary<string, object> { { "data", Picture(id) } };
            else if (path.Length > 1 && path[1] == "friends")
                data = new Dictionary<string, object> { { "data", names.Keys.Where(k => k != UserId).Select(k => (object)Profile(k, fields)).ToList() } };
            else data = Profile(id, fields);
            Answer(callback, new Result(data));
        }

        static Dictionary<string, object> Picture(string id) => new Dictionary<string, object>
        {
            { "url", (Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1/") + "img/fb-" + id + ".png" }, { "width", 200 }, { "height", 200 }, { "is_silhouette", false }
        };

        static Dictionary<string, object> Profile(string id, string[] fields)
        {
            string name = names.TryGetValue(id, out string n) ? n : "Stand-In User";
            var all = new Dictionary<string, object>
            {
                { "id", id }, { "name", name }, { "first_name", name.Split(' ')[0] }, { "last_name", name.Split(' ')[1] },
                { "email", "user" + id + "@stand-in.example" }, { "installed", true }, { "picture", new Dictionary<string, object> { { "data", Picture(id) } } }
            };
            return fields.Append("id").Distinct().Where(all.ContainsKey).ToDictionary(f => f, f => all[f]); // Graph always answers the id
        }

        /// <summary>
        /// The share arguments are ignored and no dialog shows, while the SDK opens a share dialog
        /// and can report cancellation.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
            => Answer(callback, new Result(new Dictionary<string, object> { { "postId", "10000000001_1" } }));

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) => Answer(callback, new Result(new Dictionary<string, object>()));

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
                => Answer(callback, new Result(new Dictionary<string, object> { { "didComplete", true } }));

            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null) => Answer(callback, new Result(new Dictionary<string, object>()));
        }
    }
}
