/*
 * Wraps the Facebook Unity SDK in static helpers for initialization, login and logout, Graph API
 * queries for the user's profile, picture and friends, share and invite dialogs, deferred app-link
 * invites and a session health check. Login chains three asynchronous steps: the SDK login dialog,
 * a "/me" profile query that stores the user through a Session, and a backend player login with
 * the access token. Two static flags are shared state. AppHiddenByFacebook is set to true before
 * an SDK dialog opens and cleared in its callback, and HandlingFacebookLoginResponse stays true
 * from the arrival of a login result until that chain ends. Every Graph request goes through
 * MakeApiCall, and results reach callers through delegates rather than return values.
 */
using System;
using System.Collections.Generic;

using Facebook.Unity;

using Velrolia.CodyCross.Controller;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Util.Network;

using UnityEngine;

namespace Velrolia.CodyCross.Service {
    public class FacebookService {
        public delegate void FacebookInitDelegate();
        /// <summary>
        /// Receives false with the SDK's error text on failure, or true only after a returning
        /// player has logged in to the backend.
        /// </summary>
        public delegate void FacebookLoginDelegate(bool success, string errorMessage);
        public delegate void FacebookUserDelegate(bool success, FacebookUser user);
        public delegate void FacebookPictureDelegate(Uri pictureUri);
        /// <summary>
        /// On an SDK error, friends is null and error holds the text; otherwise error is null and
        /// friends is the parsed list or null.
        /// </summary>
        public delegate void FacebookFriendsDelegate(List<object> friends, string error);

        /// <summary>
        /// Relative path appended to the game's web host in AppInvite to build the invite preview
        /// image address.
        /// </summary>
        private const string APP_INVITE_IMG_URL = "assets/facebook/img_facebook_share.jpg";

        /// <summary>
        /// The backing field is public, so other code can read or write it directly as well as
        /// through the property.
        /// </summary>
        public static bool _appHiddenByFacebook = false;
        public static bool AppHiddenByFacebook
        {
            get
            {
                return _appHiddenByFacebook;
            }
            set
            {
                _appHiddenByFacebook = value;
            }
        }

        /// <summary>
        /// The setter is private, so only Login changes it. Every branch of the login chain sets it
        /// back to false once that branch finishes.
        /// </summary>
        public static bool HandlingFacebookLoginResponse { get; private set; }

        public static bool IsLoggedIn
        {
            get
            {
                return FB.IsLoggedIn;
            }
        }

        public static bool IsInitialized
        {
            get
            {
                return FB.IsInitialized;
            }
        }

        /// <summary>
        /// The SDK reports activation only when it says it is initialized. onInitComplete runs only
        /// when a local player is stored; with no player, initialization ends without calling it.
        /// </summary>
        public static void Initialize(FacebookInitDelegate onInitComplete = null)
        {
            FB.Init(() =>
            {
                if (IsInitialized)
                {
                    FB.ActivateApp();
                }

                Player player = PlayerService.GetPlayer();
                if(player == null)
                {
                    return;
                }

                if(onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void Login(FacebookLoginDelegate onLogin = null)
        {
            // Cleared at the start so a value left from an earlier attempt does not carry into
            // this one.
            HandlingFacebookLoginResponse = false;

            // Declared as a named delegate so the lambda passed to the SDK at the end of Login can
            // forward the result to it.
            FacebookDelegate<ILoginResult> callback = (loginResult =>
            {
                AppHiddenByFacebook = false;
                HandlingFacebookLoginResponse = true;

                // Success depends only on whether a token is present; any result without a token
                // goes to the failure branch.
                bool success = loginResult.AccessToken != null;
                string errorMessage = loginResult.Error;

                if(success)
                {
                    // A token alone is not enough: the profile must be fetched and stored before
                    // the backend login is attempted.
                    GetUserData((getDataSuccess, user) =>
                    {
                        AnalyticsService.CrashlyticsLog("[FACEBOOK] Login Success");

                        if (getDataSuccess)
                        {
                            PlayerService.Login(loginResult.AccessToken.TokenString, (player, newPlayer) =>
                            {
                                HandlingFacebookLoginResponse = false;
                                // A new player makes the whole game restart and onLogin is never
                                // called. A returning player first notifies the current scene,
                                // then gets onLogin(true, ...).
                                if (newPlayer)
                                {
                                    GameManager.Instance.Restart();
                                }
                                else
                                {
                                    SceneController.Current.OnReturningUserLogin();
                                    if(onLogin != null)
                                    {
                                        onLogin(success, errorMessage);
                                    }
                                }
                            });
                        }
                        else
                        {
                            AnalyticsService.CrashlyticsLog("[FACEBOOK] Login Fail. Error: " + errorMessage);
                            if (onLogin != null)
                            {
                                onLogin(false, errorMessage);
                            }

                            // errorMessage here is still the login result's error text, not the
                            // profile query's. The no-internet modal appears only for text
                            // beginning "Graph API error".
                            if (!string.IsNullOrEmpty(errorMessage) && errorMessage.StartsWith("Graph API error"))
                            {
                                AlertModalManager.Instance.ShowNoInternetModal(null, null, ErrorCode.SERVICE_FACEBOOK_LOGINGETUSERDATA);
                            }

                            HandlingFacebookLoginResponse = false;
                        }
                    });
                }
                else
                {
                    if (onLogin != null)
                    {
                        onLogin(success, errorMessage);
                    }
                    if (!string.IsNullOrEmpty(errorMessage) && errorMessage.StartsWith("Graph API error"))
                    {
                        AlertModalManager.Instance.ShowNoInternetModal(null, null, ErrorCode.SERVICE_FACEBOOK_LOGIN);
                    }

                    HandlingFacebookLoginResponse = false;
                }
            });

            // Set just before the dialog opens, so the flag covers the whole time the login UI is
            // in front. The login callback clears it.
            AppHiddenByFacebook = true;
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, callback: (result) =>
            {
                callback(result);
            });
        }

        /// <summary>
        /// Steps run in order: SDK logout, clearing the player's local Facebook data, the callback
        /// with true, and then a full game restart. The callback therefore runs before the restart.
        /// </summary>
        public static void Logout(Action<bool> callback)
        {
            AnalyticsService.CrashlyticsLog("[FACEBOOK] Logout");
            FB.LogOut();
            PlayerService.LogoutLocalFacebook();
            if(callback != null)
            {
                callback(true);
            }

            GameManager.Instance.Restart();
        }

        /// <summary>
        /// Reads the stored FacebookUser through a repository inside a short-lived Session that is
        /// disposed before the value is returned.
        /// </summary>
        public static FacebookUser GetLocalUser()
        {
            FacebookUser user;

            using (Session session = new Session())
            {
                FacebookUserRepository repository = new FacebookUserRepository(session);
                user = repository.Get();
            }

            return user;
        }

        public static void GetUserData(FacebookUserDelegate onUserDataRetrieved = null)
        {
            // The 200x200 picture is requested inline so its address arrives with the profile in
            // one call.
            string requestParams = "/me?fields=id,first_name,last_name,email,picture.width(200).height(200)";
            MakeApiCall(requestParams, HttpMethod.GET, (IGraphResult result) =>
            {
                FacebookUser facebookUser = null;
                bool success = false;

                string errorMessage = string.Empty;

                // Checks run in this order: a cancel, an SDK or transport error, an "error" object
                // in the JSON body, and only then success.
                if (result.Cancelled)
                {
                    errorMessage = "Request cancelled";
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    errorMessage = result.Error;
                    // A host that cannot be resolved is treated as no connectivity and shows a
                    // modal. The request is still reported as failed.
                    if (result.Error.StartsWith("Could not resolve host"))
                    {
                        // No Internet! Show modal and fail!
                        AlertModalManager.Instance.ShowNoInternetModal(() =>
                        {
                            //nothing
                        }, null, ErrorCode.SERVICE_FACEBOOK_GETUSERDATA_RESOLVEHOST);
                    }
                }
                else if (result.ResultDictionary.ContainsKey("error"))
                {
                    // Graph API error bodies carry the human-readable text under error.message.
                    errorMessage = result.ResultDictionary["error"].AsDictionary()["message"].AsString();
                }
                else
                {
                    facebookUser = new FacebookUser();
                    facebookUser.Id = result.ResultDictionary["id"].ToString();
                    facebookUser.FirstName = result.ResultDictionary["first_name"].ToString();
                    facebookUser.LastName = result.ResultDictionary["last_name"].ToString();
                    facebookUser.ProfilePictureUrl = result.ResultDictionary["picture"].AsDictionary()["data"].AsDictionary()["url"].ToString();

                    success = true;

                    // The profile is saved only on success, so GetLocalUser returns the last
                    // profile that was fetched successfully.
                    using (Session session = new Session())
                    {
                        session.Save(facebookUser);
                    }
                }

                // Called on every path; any failure arrives as (false, null).
                if (onUserDataRetrieved != null)
                {
                    onUserDataRetrieved(success, facebookUser);
                }
            });
        }

        public static void GetUserPicture(string facebookId, FacebookPictureDelegate onPictureRetrieved, int width=200,int height=200)
        {
            // Placeholder {2} is the id and {0} and {1} are the size. For example, id "123" at
            // 100x50 gives "/123/picture?width=100&height=50&redirect=false". Adding
            // redirect=false makes Graph return JSON with data.url instead of the image.
            string pictureRequestParams = string.Format("/{2}/picture?width={0}&height={1}&redirect=false",width,height, facebookId);
            MakeApiCall(pictureRequestParams, HttpMethod.GET, (IGraphResult result) =>
            {
                try
                {
                    Uri pictureUri = new Uri(result.ResultDictionary["data"].AsDictionary()["url"].ToString());
                    if (onPictureRetrieved != null)
                    {
                        onPictureRetrieved(pictureUri);
                    }
                }
                catch (KeyNotFoundException e)
                {
                    AnalyticsService.CrashlyticsLog("[Facebook Service] Unable to find key (data or url) in dictionary.");
                    AnalyticsService.CrashlyticsLog("[Facebook Service]  - " + result.RawResult);
                    AnalyticsService.CrashlyticsCrash("Facebook GetUserPicture request error", e.Message, e.StackTrace);
                }
            });
        }

        /// <summary>
        /// Convenience overload that takes the id from the stored player.
        /// </summary>
        public static void GetUserPicture(FacebookPictureDelegate onPictureRetrieved, int width = 200, int height = 200)
        {
            string facebookId = PlayerService.GetPlayer().FacebookId;
            GetUserPicture(facebookId, onPictureRetrieved,width,height);
        }

        public static void GetUserFriends(FacebookFriendsDelegate onFriendsRetrieved)
        {
            // A single request for up to 500 friends; no follow-up page is requested.
            string friendRequestParams = "me/friends?fields=name,installed,picture&limit=500";
            MakeApiCall(friendRequestParams, HttpMethod.GET, (IGraphResult result) =>
            {
                if (result.Error != null)
                {
                    if (onFriendsRetrieved != null)
                    {
                        onFriendsRetrieved(null, result.Error);
                    }

                    return;
                }

                List<object> datos = null;

                // A missing "data" key, or one that is not a list, yields (null, null), so callers
                // cannot tell it apart from an error by the error argument alone.
                if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("data"))
                {
                    try
                    {
                        datos = result.ResultDictionary["data"].AsList();
                    }
                    catch(Exception)
                    {
                        datos = null;
                    }
                }

                if (onFriendsRetrieved != null)
                {
                    onFriendsRetrieved(datos, null);
                }
            });
        }

        /// <summary>
        /// Marks the app as hidden before opening the invite dialog and clears the flag in the
        /// result callback before forwarding the result.
        /// </summary>
        public static void ShowInviteDialog(Uri appLinkUrl, Uri previewImageUrl=null, FacebookDelegate<IAppInviteResult> callback = null)
        {
            AppHiddenByFacebook = true;
            FB.Mobile.AppInvite(appLinkUrl, previewImageUrl, (IAppInviteResult result) =>
            {
                AppHiddenByFacebook = false;
                if(callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// Same hidden-flag handling as ShowInviteDialog, around the SDK's link-share dialog.
        /// </summary>
        public static void ShowLinkShare(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            AppHiddenByFacebook = true;

            FB.ShareLink(
                contentURL,
                contentTitle,
                contentDescription,
                photoURL,
                (IShareResult result) =>
                {
                    AppHiddenByFacebook = false;
                    if(callback != null)
                    {
                        callback(result);
                    }
                });
        }

        public static void ShareApp(Action<bool> callback)
        {
            // The current language's locale is sent as the lang query value, so the shared page
            // matches the player's language.
            string locale = LanguageService.GetLanguage().Locale;
            
            Uri uri = new Uri("http://www.puzzle-game.example/index.php?lang=" + locale);

            string title = Localizable.GetTranslation(key: "facebook_share_title");
            string text = Localizable.GetTranslation(key: "facebook_share_description");

            ShowLinkShare(uri, title, text, callback: (IShareResult response) =>
            {
                // Reports success only when there is no error and the share was not cancelled.
                callback(string.IsNullOrEmpty(response.Error) && !response.Cancelled);

                // A null response or an error beginning "Graph API error" shows the no-internet
                // modal.
                if (response == null || (!string.IsNullOrEmpty(response.Error) && response.Error.StartsWith("Graph API error"))) {
                    AlertModalManager.Instance.ShowNoInternetModal(() => { }, null, ErrorCode.SERVICE_FACEBOOK_SHARELINK);
                }
            });
        }

        [Obsolete("use ShareService")]
        public static void AppInvite(Action<bool> callback)
        {
            // Refreshes the player's invite record from ShareService first. A null record shows
            // the no-internet modal and reports false without opening any dialog.
            ShareService.AppInviteRefresh((PlayerAppInvite playerFacebookAppInvite) => 
            {
                if (playerFacebookAppInvite == null)
                {
                    AlertModalManager.Instance.ShowNoInternetModal(() => { }, null, ErrorCode.SERVICE_FACEBOOK_APPINVITE);
                    callback(false);
                    return;
                }

                // ShowInviteDialog also sets this flag and clears it in its own callback, so the
                // flag is handled twice around the same dialog.
                AppHiddenByFacebook = true;
                ShowInviteDialog(
                    new Uri("https://game.puzzle-game.example/" + playerFacebookAppInvite.Url),
                    new Uri("https://game.puzzle-game.example/" + APP_INVITE_IMG_URL),
                    (response) => {
                        AppHiddenByFacebook = false;
                        callback(string.IsNullOrEmpty(response.Error) && !response.Cancelled);
                    });
            });
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            FB.GetAppLink(callback);
        }

        /// <summary>
        /// Reads deferred app-link data. Only a target address containing "invite=" triggers an
        /// invite acceptance; every other case reports false.
        /// </summary>
        public static void CheckAppLinkForInvite(Action<bool> callback)
        {
            FB.Mobile.FetchDeferredAppLinkData((result) =>
            {
                if(result == null || String.IsNullOrEmpty(result.TargetUrl))
                {
                    callback(false);
                    return;
                }

                String invite = result.TargetUrl;
                if(invite.IndexOf("invite=") != -1)
                {
                    // "invite=" is 7 characters, so the skip lands on the value. For example,
                    // "...?invite=abc&x=1" becomes "abc&x=1" and then "abc" after splitting on
                    // '&'.
                    invite = invite.Substring(invite.IndexOf("invite=") + 7);
                    invite = invite.Split('&')[0];
                    // The callback receives true once the accept call returns, whatever its
                    // success value.
                    ShareService.AppInviteAccept(invite, (success) => 
                    {
                        callback(true);
                    });
                } 
                else
                {
                    callback(false);
                }
            });
        }

        /// <summary>
        /// A thin pass-through to FB.API. No caller in this class passes formData.
        /// </summary>
        static void MakeApiCall(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FB.API(query, method, callback, formData);
        }

        /// <summary>
        /// This method checks the status of the Facebook Login and disconnect Facebook if comeback a disconnection.
        /// </summary>
        /// <param name="onFail">Callback called if user comeback as disconnected.</param>
        public static void CheckFacebookStatusNormal(Action onFail)
        {
            // Runs the check when the SDK reports a login or the player has a stored Facebook id;
            // otherwise nothing happens.
            if(IsLoggedIn || !String.IsNullOrEmpty(PlayerService.GetPlayer().FacebookId))
            {
                string query = "/me";
                MakeApiCall(query, HttpMethod.GET, (IGraphResult result) =>
                {
                    // Only a response with an "error" key triggers any action; any other response
                    // leaves the session untouched.
                    if(result.ResultDictionary.ContainsKey("error"))
                    {
                        try
                        {
                            Dictionary<string, object> error = result.ResultDictionary["error"].AsDictionary();
                            string errorType = error["type"].AsString();
                            // Every OAuthException ends in onFail. Subcodes 463 and 467 skip the
                            // SDK logout but still log the user out of the game.
                            if (errorType.Equals("OAuthException"))
                            {
                                if(error.ContainsKey("error_subcode"))
                                {
                                    int subcode = error["error_subcode"].AsInt();
                                    switch(subcode)
                                    {
                                        // Messed up session, ask to re-login
                                        // Session docs invalidated. Recover from a valid session.
                                        // Session does not correspond to the APP ID being used to make the API call.
                                        // User's session has not been authenticated properly for an app-only session to be created.
                                        case 458: 
                                        case 459:
                                        case 464:
                                        {
                                            FB.LogOut();
                                            break;
                                        }
                                        // Normal disconnect
                                        // A user access token has expired or become invalidated for other security reasons.
                                        // The user has changed their password.
                                        case 463:
                                        case 467:
                                        {
                                            break;
                                        }
                                        // Any unlisted subcode is recorded as an analytics event
                                        // with its value and then logged out of the SDK.
                                        default:
                                        {
                                            Dictionary<string, object> attr = new Dictionary<string, object>
                                            {
                                                {"subcode", subcode.ToString()}
                                            };
                                            AnalyticsService.CrashlyticsCustomEvent("facebook_disconnected_unexpected_subcode", attr);
                                            FB.LogOut();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    AnalyticsService.CrashlyticsCustomEvent("facebook_disconnected_without_subcode", null);
                                    FB.LogOut();
                                }
                                
                                // We need to logout user from the game
                                onFail();
                            }
                            else
                            {
                                // Errors other than OAuthException are only recorded, with -1 when
                                // no subcode is present. The user stays logged in.
                                int errorSubcode = -1;
                                if(error.ContainsKey("error_subcode"))
                                {
                                    errorSubcode = error["error_subcode"].AsInt();
                                }

                                Dictionary<string, object> attr = new Dictionary<string, object>
                                {
                                    {"errorCode", errorType},
                                    {"subcode", errorSubcode.ToString()}
                                };
                                AnalyticsService.CrashlyticsCustomEvent("facebook_disconnect_unexpected_errorcode", attr);
                            }
                        }
                        catch(Exception e)
                        {
                            AnalyticsService.CrashlyticsLog("FB Error: " + result.ResultDictionary.ContainsKey("error").AsString());
                            AnalyticsService.CrashlyticsCrash("Couldn't parse FB Error", string.Empty, e.StackTrace);

                            FB.LogOut();

                            onFail();
                        }
                    }
                    else
                    {
                        // User is connected to facebook
                    }
                });
            }
            else
            {
                // User is not connected!
            }
        }
    }
}
