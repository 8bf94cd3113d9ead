using System;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Domain;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Hash;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Util.Network;
using UnityEngine;

namespace Velrolia.CodyCross.Service
{
    public class ShareService : BaseService
    {
        private const string CONTROLLER = "Share";

        const string ACTION_APPINVITE_REFRESH           = CONTROLLER + "/AppInviteRefresh";
        const string ACTION_APPINVITE_ACCEPT            = CONTROLLER + "/AppInviteAccept";
        const string ACTION_APPINVITE_CLAIM             = CONTROLLER + "/AppInviteClaim";
        const string ACTION_APPINVITE_CLAIM_INVITED     = CONTROLLER + "/AppInviteClaimInvited";

        const int ACTION_APPINVITE_REFRESH_CACHE = 300;


        static DateTime AppInviteRefreshCacheTime = DateTime.MinValue;
        static PlayerAppInvite AppInviteRefreshCache;

        public static void AppInviteRefresh(Action<PlayerAppInvite> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(null);
                return;
            }

            if (AppInviteRefreshCache != null && AppInviteRefreshCacheTime.AddSeconds(ACTION_APPINVITE_REFRESH_CACHE) > DateTime.UtcNow)
            {
                //Rate Limit
                callback(AppInviteRefreshCache);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);

            Post(ACTION_APPINVITE_REFRESH, form, response =>
            {
                if (response != null && response.Ok)
                {
                    PlayerAppInvite playerAppInvite = RefreshAppInvite(new PlayerAppInvite(ParseRecord(response)));
                    callback(playerAppInvite);
                }
                else
                {
                    callback(null);
                }
            });
        }

        public static PlayerAppInvite GetAppInviteFromCache()
        {
            return AppInviteRefreshCache;
        }

        public static void AppInviteAccept(string invite, Action<bool> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(false);
                return;
            }

            string hash = MD5Helper.CalculateMD5Hash(player.Token + " caneca" + invite + " extra " + DeviceInfo.GetIdentifierForVendor() + ".");

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);
            form.AddField("invite", invite);
            form.AddField("hardwareid", DeviceInfo.GetIdentifierForVendor());
            form.AddField("hash", hash);

            Post(ACTION_APPINVITE_ACCEPT, form, response =>
            {
                if (response != null && response.Ok)
                {
                    PlayerAppInvite playerAppInvite = RefreshAppInvite(new PlayerAppInvite(ParseRecord(response)));
                    callback(playerAppInvite.HasInvitedReward);
                }
                else
                {
                    callback(false);
                }
            });
        }

        public static void AppInviteClaim(Action<PlayerAppInvite, int, int> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(null, 0, 0);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);

            Post(ACTION_APPINVITE_CLAIM, form, response =>
            {
                if (response != null && response.Ok)
                {
                    var record = ParseRecord(response);

                    var playerRefresh = new CodyCross.Model.PlayerRefresh(JsonObjectExtension.AsDictionary(record["Player"]));
                    PlayerService.RefreshPlayer(playerRefresh, false);
                    PlayerAppInvite playerAppInvite = RefreshAppInvite(new PlayerAppInvite(JsonObjectExtension.AsDictionary(record["AppInvite"])));
                    int receivedCoins = JsonObjectExtension.AsInt(record["Coins"]);
                    int acceptedFriends = JsonObjectExtension.AsInt(record["Friends"]);
                    callback(playerAppInvite, receivedCoins, acceptedFriends);
                }
                else
                {
                    callback(null, 0, 0);
                }
            });
        }

        public static void AppInviteClaimInvited(Action<PlayerAppInvite, int> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(null, 0);
                return;
            }

            WWWForm form = new WWWForm();
            form.AddField("token", player.Token);

            Post(ACTION_APPINVITE_CLAIM_INVITED, form, response =>
            {
                if (response != null && response.Ok)
                {
                    var record = ParseRecord(response);

                    var playerRefresh = new CodyCross.Model.PlayerRefresh(JsonObjectExtension.AsDictionary(record["Player"]));
                    PlayerService.RefreshPlayer(playerRefresh, false);
                    PlayerAppInvite playerAppInvite = RefreshAppInvite(new PlayerAppInvite(JsonObjectExtension.AsDictionary(record["AppInvite"])));
                    int receivedCoins = JsonObjectExtension.AsInt(record["Coins"]);
                    callback(playerAppInvite, receivedCoins);
                }
                else
                {
                    callback(null, 0);
                }
            });
        }

        private static PlayerAppInvite RefreshAppInvite(PlayerAppInvite playerAppInvite)
        {
            AppInviteRefreshCache = playerAppInvite;
            AppInviteRefreshCacheTime = DateTime.UtcNow;
            return AppInviteRefreshCache;
        }

        public static void CheckAppInvite(bool consumeIfSuccess)
        {
            if (PlayerService.GetPlayer() == null)
            {
                return;
            }

            if (!CheckInstallReferrerForAppInvite(consumeIfSuccess))
            {
                CheckIntentForAppInviteDeepLink(consumeIfSuccess);
            }
        }

        private static bool CheckIntentForAppInviteDeepLink(bool consumeIfSuccess)
        {
            AndroidJavaObject intent = GetIntent();

            if (intent == null)
            {
                return false;
            }

            if (intent.Call<bool>("hasExtra", "USED"))
            {
                return false;
            }

            string action = intent.Call<string>("getAction");
            AndroidJavaObject data = intent.Call<AndroidJavaObject>("getData");

            if (data == null)
            {
                return false;
            }

            string scheme = data.Call<string>("getScheme");
            if ("codycross".Equals(scheme.ToLower()))
            {
                string host = data.Call<string>("getHost");
                if ("appinvite".Equals(host.ToLower()))
                {
                    string invite = data.Call<string>("getQueryParameter", "invite");
                    if (!string.IsNullOrEmpty(invite))
                    {
                        if (!consumeIfSuccess)
                        {
                            AppInviteAccept(invite, (hasInvitedReward) => { });
                        }
                        else
                        {
                            AcceptInviteAndClaimInvitedReward(invite);
                        }
                        SetIntentAsUsed();
                        return true;
                    }
                }
            }
            else
            {
                string invite = data.Call<string>("getQueryParameter", "invite");
                if (!string.IsNullOrEmpty(invite))
                {
                    if (!consumeIfSuccess)
                    {
                        AppInviteAccept(invite, (hasInvitedReward) => { });
                    }
                    else
                    {
                        AcceptInviteAndClaimInvitedReward(invite);
                    }
                    SetIntentAsUsed();
                    return true;
                }
            }
            return false;
        }

        private static bool CheckInstallReferrerForAppInvite(bool consumeIfSuccess)
        {
            var referrer = UserDefaultsService.GetInviteReferrer();
            if (string.IsNullOrEmpty(referrer))
            {
                return false;
            }
            if (!consumeIfSuccess)
            {
                AppInviteAccept(referrer, (hasInvitedReward) => { });
            }
            else
            {
                AcceptInviteAndClaimInvitedReward(referrer);
            }
            UserDefaultsService.ClearInviteReferrer();
            return true;
        }

        private static AndroidJavaObject GetIntent()
        {
            AndroidJavaClass unPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");
            return intent;
        }

        private static void SetIntentAsUsed()
        {
            AndroidJavaClass unPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");
            if (intent == null)
            {
                return;
            }
            intent.Call<AndroidJavaObject>("putExtra", "USED", true);
            currentActivity.Call("setIntent", intent);
        }

        private static void AcceptInviteAndClaimInvitedReward(string invite)
        {
            AppInviteAccept(invite, (HasInvitedReward) =>
            {
                if (HasInvitedReward)
                {
                    CollectModalManager.Instance.ClaimAndShow(ClaimType.APP_INVITE_JOINED, null, 0);
                }
            });
        }

        public static void AppInvite(Action<bool> callback)
        {
            AppInviteRefresh((playerAppInvite) =>
            {
                if (playerAppInvite == null)
                {
                    AlertModalManager.Instance.ShowNoInternetModal(() =>
                    {

                    }, null, ErrorCode.SERVICE_SHARE_APPINVITE);
                    callback(false);
                    return;
                }

                string url = "https://invite.example/" + playerAppInvite.Url;

                string subject = Localizable.GetTranslation("share_link_subject");
                string body = Localizable.GetTranslation("share_link_body") + "\n" + url;

#if UNITY_ANDROID
                ShareText(subject, body);
#endif
                callback(true);
            });
        }

#if UNITY_ANDROID
        private static void ShareText(string subject, string body)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject shellIntent = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
            currentActivity.Call("startActivity", shellIntent);
        }
#endif
    }
}
