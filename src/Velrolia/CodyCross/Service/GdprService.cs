/*
 * Tracks GDPR consent by combining a consent SDK's region check, a locally stored GdprConsent
 * record and the backend's Gdpr/Get and Gdpr/Accept actions. Init queries the consent SDK only
 * when no record is stored. Update queries it and then refreshes the record from the backend, and
 * Accept posts the player's consent. Each backend success replaces the single stored record and
 * stamps the app version it was saved under. The static flags and LocationInEEAOrUnknown are
 * process-wide state. ShouldShowGdpr, CheckGdpr and CheckSentConsentToBackend read them to decide
 * whether to show the dialog, whether the status is current and whether a local acceptance still
 * has to be sent.
 */
using System;
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.Util.Device;
using Velrolia.ConsentGdpr.Plugins;
using UnityEngine;
using Velrolia.CodyCross.Util.Network;
using UniRx;

namespace Velrolia.CodyCross.Service
{
    public class GdprService : BaseService
    {
        /// Controller
        private static string CONTROLLER = "Gdpr";

        /// Actions
        private static string ACTION_GET = CONTROLLER + "/Get";
        /// <summary>
        /// Paths relative to the backend, passed to BaseService.Post with the player's token as the
        /// only form field.
        /// </summary>
        private static string ACTION_ACCEPT = CONTROLLER + "/Accept";

        /// Flags
        private static bool RequestedConsentInfoUpdate = false;
        /// <summary>
        /// Set only by AcceptLocally and never cleared during the process's lifetime.
        /// </summary>
        private static bool AcceptedLocally = false;
        /// <summary>
        /// Set only after a successful backend Accept.
        /// </summary>
        private static bool SentConsentToBackend = false;

        /// Props (Location is in EEA or Unknown)
        private static bool _locationInEEAOrUnknown = true;
        /// <summary>
        /// Defaults to true, so until a check completes the user is treated as inside the region
        /// and the dialog can appear.
        /// </summary>
        public static bool LocationInEEAOrUnknown
        {
            get
            {
                return _locationInEEAOrUnknown;
            }
            private set
            {
                _locationInEEAOrUnknown = value;
            }
        }

        /// <summary>
        /// Reads the region synchronously before anything else. The callback always receives true,
        /// either at once when a record is stored or after the SDK request.
        /// </summary>
        public static void Init(Action<bool> callback)
        {
            LocationInEEAOrUnknown = ConsentInformation.Instance.IsRequestLocationInEeaOrUnknown();

            GdprConsent gdpr = GetGdprLocal();
            if (gdpr != null)
            {
                callback(true);
            }
            else
            {
                GetGdprStatusFromConsentSdk((success) =>
                {
                    callback(true);
                });
            }
        }

        private static void GetGdprStatusFromConsentSdk(Action<bool> callback)
        {
            ConsentInformation.Instance.RequestConsentInfoUpdate(new string[] { "pub-XXXXXXXXXXXXXXXX" }, (status, error) =>
            {
                // The SDK result is moved onto Unity's main thread through UniRx before it changes
                // state or calls back.
                MainThreadDispatcher.Send(state => {
                    if (!String.IsNullOrEmpty(error))
                    {
                        AnalyticsService.CrashlyticsLog("[GdprService] get consent status failed, error: " + error);
                        AnalyticsService.CrashlyticsCustomEvent("consent_sdk_failed", new System.Collections.Generic.Dictionary<string, object>()
                    {
                        {"error", error}
                    });
                        // After an SDK failure, the user counts as in the region only while
                        // online. Offline, the dialog is suppressed.
                        LocationInEEAOrUnknown = InternetService.Instance.HasInternet();
                    }
                    else
                    {
                        LocationInEEAOrUnknown = ConsentInformation.Instance.IsRequestLocationInEeaOrUnknown();
                    }

                    // Set even on failure, so CheckGdpr returns true after any completed request
                    // in this run.
                    RequestedConsentInfoUpdate = true;

                    callback(true);
                }, true);
            });
        }

        /// <summary>
        /// Deletes and saves inside one transaction, so at most one record remains. The version
        /// stamp is written after the commit.
        /// </summary>
        private static void Refresh(GdprConsent gdpr)
        {
            using (Session session = new Session())
            {
                using (Transaction transaction = session.BeginTransaction())
                {
                    session.DeleteAll<GdprConsent>();
                    session.Save(gdpr);
                    transaction.Commit();
                }
            }

            UserDefaultsService.SetLastUpdateVersionForGdpr();
        }

        /// <summary>
        /// Update GDPR config from backend and consent SDK
        /// </summary>
        public static void Update(Action<bool> callback=null)
        {
            GetGdprStatusFromConsentSdk((success) =>
            {
                if (!success && callback != null)
                {
                    callback(false);
                }

                Player player = PlayerService.GetPlayer();
                // With no player, this counts as success without any backend call.
                if (player == null)
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                    return;
                }

                WWWForm form = new WWWForm();

                form.AddField("token", player.Token);

                // The response is turned into a record and stored only when it is present and Ok,
                // with a 16-second timeout.
                Post(ACTION_GET, form, (Response response) =>
                {
                    if (response != null && response.Ok)
                    {
                        GdprConsent gdprConsent = new GdprConsent(ParseRecord(response));
                        Refresh(gdprConsent);

                        if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                }, timeoutInSeconds: 16);
            });
        }

        public static void Accept(Action<bool> callback=null)
        {
            Player player = PlayerService.GetPlayer();
            // Without a player, the callback receives false and no request is sent.
            if(player == null)
            {
                if(callback != null)
                {
                    callback(false);
                }
                return;
            }

            WWWForm form = new WWWForm();

            form.AddField("token", player.Token);

            Post(ACTION_ACCEPT, form, (Response response) =>
            {
                if (response != null && response.Ok)
                {
                    GdprConsent gdprConsent = new GdprConsent(ParseRecord(response));
                    Refresh(gdprConsent);

                    // Marked as sent only after the record is stored, then the ad networks'
                    // consent state is updated.
                    SentConsentToBackend = true;

                    AdService.Instance.UpdateGdprNetworksConsent();

                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                else
                {
                    if(callback != null)
                    {
                        callback(false);
                    }
                }
            }, timeoutInSeconds: 16);
        }

        /// <summary>
        /// Kept only in memory: it hides the dialog and makes CheckSentConsentToBackend return
        /// false until a backend Accept succeeds.
        /// </summary>
        public static void AcceptLocally()
        {
            AcceptedLocally = true;
        }

        private static GdprConsent GetGdprLocal()
        {
            GdprConsent gdpr = null;

            using (Session session = new Session())
            {
                GdprConsentRepository repository = new GdprConsentRepository(session);
                gdpr = repository.Get();
            }

            return gdpr;
        }

        /// <summary>
        /// A local acceptance always wins. A stored record's Show flag applies only inside the
        /// region. Without a record, the region alone decides, because AcceptedLocally is already
        /// false at that point.
        /// </summary>
        public static bool ShouldShowGdpr()
        {
            if (AcceptedLocally)
            {
                return false;
            }

            GdprConsent gdpr = GetGdprLocal();
            if(gdpr != null)
            {
                return gdpr.Show && LocationInEEAOrUnknown;
            }

            return LocationInEEAOrUnknown && !AcceptedLocally;
        }

        /// <summary>
        /// True after an SDK request in this run; otherwise only when a record exists and was
        /// stamped under the current version code. For example, a record stamped under version 41
        /// on version 42 gives false.
        /// </summary>
        public static bool CheckGdpr()
        {
            if(RequestedConsentInfoUpdate)
            {
                return true;
            }

            GdprConsent gdpr = GetGdprLocal();
            if (gdpr == null)
            {
                return false;
            }

            if (UserDefaultsService.GetLastUpdateVersionForGdpr() != DeviceInfo.GetVersionCode())
            {
                return false;
            }

            return true;
        }

        public static bool CheckSentConsentToBackend()
        {
            // False only when consent was accepted locally but not yet sent successfully.
            return !AcceptedLocally || SentConsentToBackend;
        }
    }
}
