/*
 * Fetches the player's A/B test group assignments from the server, stores them locally, and
 * answers feature-visibility questions from the stored record. Update posts the player token and
 * passes the first returned record to RefreshPlayerGrupoAB. RefreshPlayerGrupoAB reports each
 * newly assigned or changed group to AnalyticsService before saving, and Update then records the
 * update time and app version code. UpdateHourly and CheckPlayerAB read those recorded values to
 * judge whether the stored groups are stale. The visibility queries compare stored integer fields
 * with the enums declared here, and they differ in whether a missing record counts as hidden or as
 * UNDEFINED.
 */
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Network;
using Velrolia.CodyCross.Util.Time;
using Velrolia.MiniJSON;
using System;
using UnityEngine;

namespace Velrolia.CodyCross.Service
{
    class GrupoABService : BaseService
    {
        static readonly string CONTROLLER = "GrupoAB";
        static readonly string ACTION_GET = CONTROLLER + "/Get";

        /// <summary>
        /// Minimum age, in seconds, of the last stored update before UpdateHourly fetches again.
        /// </summary>
        static int REUPDATE_DELAY_SECONDS = 3600; // 1 Hour

        /// <summary>
        /// These enums are compared with the integer fields of PlayerGrupoAB through int casts. In
        /// each enum UNDEFINED is 0, which is also the int default that RefreshPlayerGrupoAB treats
        /// as no assignment.
        /// </summary>
        public enum GrupoABPack
        {
            UNDEFINED = 0,
            BUY_PACKS_AND_SUB = 1,
            SUB_ONLY = 2,
            CA_BUY_PACKS_AND_SUB = 3,
            CA_SUB_ONLY = 4
        };

        public enum GrupoABEarlyInt
        {
            UNDEFINED = 0,
            NORMAL = 1,
            VE_ADIANTADO = 2
        };

        public enum GrupoABNoPacks
        {
            UNDEFINED = 0,
            VE_NORMAL = 1,
            NAO_VE_PACKS = 2
        };

        public enum GrupoABDDRwd
        {
            UNDEFINED = 0,
            SEMPRE_VE = 1,
            NAO_VE = 2,
            VE_CASO_VE_RWD = 3
        };

        public enum GrupoABHardModeToggle
        {
            UNDEFINED = 0,
            VE_NORMAL = 1,
            NAO_VE = 2
        };

        public enum GrupoABBanner
        {
            UNDEFINED = 0,
            NAO_VE = 1,
            VE = 2
        };

        /// <summary>
        /// Returns without ever calling the callback when there is no player or no country. On
        /// success the callback gets true only after the groups are saved and the update time and
        /// version code are stored.
        /// </summary>
        public static void Update(Action<bool> callback = null)
        {
            // Only call this update if the player exists
            Domain.Player player = PlayerService.GetPlayer();
            if (player is null)
                return;

            Domain.Country country = CountryService.GetCountry();
            if (country is null)
                return;

            Domain.Device device = PlayerService.GetDevice();

            // POST Params
            WWWForm requestParams = new WWWForm();
            requestParams.AddField("token", player.Token);

            Post(ACTION_GET, requestParams, response =>
            {
                if (response is null || !response.Ok)
                {
                    if (callback != null)
                        callback(false);
                }
                else
                {
                    RefreshPlayerGrupoAB(
                        new PlayerGrupoAB(response.Records[0].AsDictionary())
                    );
                    UserDefaultsService.SetLastGroupABUpdateTime(TimeUtil.GetTimeSinceEpoch());
                    UserDefaultsService.SetLastUpdateVersionForGroupAB(DeviceInfo.GetVersionCode());

                    if (callback != null)
                        callback(true);
                }
            });
        }

        /// <summary>
        /// Starts Update with no callback once the elapsed time from UserDefaultsService reaches
        /// the delay; for example 3599 seconds skips and 3600 fetches.
        /// </summary>
        public static void UpdateHourly()
        {
            int timeSinceUpdate = UserDefaultsService.GetTimeSinceLastGroupABUpdate(REUPDATE_DELAY_SECONDS);

            // Re-update GrupoAB if time since last update is above 1 hour.
            if (timeSinceUpdate >= REUPDATE_DELAY_SECONDS)
            {
                Update();
            }
        }

        /// <summary>
        /// Returns null when nothing is stored, so callers can tell a missing record apart from an
        /// UNDEFINED one, which Get cannot do.
        /// </summary>
        static PlayerGrupoAB GetNullable()
        {
            PlayerGrupoAB playerGrupoAB = null;
            using (var session = new Session())
            {
                var playerGrupoABRepository = new PlayerGrupoABRepository(session);
                playerGrupoAB = playerGrupoABRepository.GetPlayerGrupoAB();
            }

            return playerGrupoAB;
        }

        /// <summary>
        /// Returns PlayerGrupoAB as PlayerGrupoAB or creates a new empty PlayerGrupoAB if not found.
        /// </summary>
        /// <returns>PlayerGrupoAB</returns>
        public static PlayerGrupoAB Get()
        {
            PlayerGrupoAB playerGrupoABAux = GetNullable();

            if (playerGrupoABAux == null)
                playerGrupoABAux = new PlayerGrupoAB();

            return playerGrupoABAux;
        }

        /// <summary>
        /// The stored record must be read before session.Save overwrites it, so each field is
        /// compared against its previous value.
        /// </summary>
        public static void RefreshPlayerGrupoAB(PlayerGrupoAB newGrupoAB)
        {
            // Trigger Beta Analytics for new Assignments.
            PlayerGrupoAB oldGrupoAB = GetNullable();

            // Each block reports a field only when the new value is non-zero and either nothing
            // was stored or the stored value differs. For example, stored pack 1 and new pack 1
            // sends nothing, new pack 3 sends BetaGroupPack(3), and new pack 0 never sends; the
            // blocks below repeat this rule per field.
            if (newGrupoAB.GrupoABPack != default)
            {
                if (oldGrupoAB is null || (oldGrupoAB != null && oldGrupoAB.GrupoABPack != newGrupoAB.GrupoABPack))
                {
                    AnalyticsService.BetaGroupPack(newGrupoAB.GrupoABPack);
                }
            }

            if (newGrupoAB.GrupoABEarlyInt != default)
            {
                if (oldGrupoAB is null || (oldGrupoAB != null && oldGrupoAB.GrupoABEarlyInt != newGrupoAB.GrupoABEarlyInt))
                {
                    AnalyticsService.GroupABEarlyInt(newGrupoAB.GrupoABEarlyInt);
                }
            }

            if (newGrupoAB.NoPacks != default)
            {
                if (oldGrupoAB is null || (oldGrupoAB != null && oldGrupoAB.NoPacks != newGrupoAB.NoPacks))
                {
                    AnalyticsService.GroupABNoPacks(newGrupoAB.NoPacks);
                }
            }

            if (newGrupoAB.DDRwd != default)
            {
                if (oldGrupoAB is null || (oldGrupoAB != null && oldGrupoAB.DDRwd != newGrupoAB.DDRwd))
                {
                    AnalyticsService.GroupABDoubleDailyReward(newGrupoAB.DDRwd);
                }
            }

            if (newGrupoAB.HardModeToggle != default)
            {
                if (oldGrupoAB is null || (oldGrupoAB != null && oldGrupoAB.HardModeToggle != newGrupoAB.HardModeToggle))
                {
                    AnalyticsService.GroupABHardModeToggle(newGrupoAB.HardModeToggle);
                }
            }

            if (newGrupoAB.Banner != default)
            {
                if (oldGrupoAB is null || (oldGrupoAB != null && oldGrupoAB.Banner != newGrupoAB.Banner))
                {
                    AnalyticsService.GroupABBanner(newGrupoAB.Banner);
                }
            }

            using (var session = new Session())
            {
                session.Save(newGrupoAB);
            }
        }

        /// <summary>
        /// True only when a record exists, the version code stored by the last successful Update
        /// equals the running app's code, and the pack is not -1. An app version change therefore
        /// marks the groups stale until Update succeeds again.
        /// </summary>
        public static bool CheckPlayerAB()
        {
            PlayerGrupoAB playerGrupoAB = GetNullable();
            if (playerGrupoAB == null)
                return false;

            int lastVersion = UserDefaultsService.GetLastUpdateVersionForGroupAB();

            if(lastVersion != DeviceInfo.GetVersionCode())
            {
                return false;
            }

            if(playerGrupoAB.GrupoABPack == -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pack values 0, 1 and 2 use US subscription prices. The CA_ values 3 and 4, or any other
        /// number, do not.
        /// </summary>
        public static bool UseUSSubscriptionPrices()
        {
            PlayerGrupoAB playerGrupoAB = Get();

            if (playerGrupoAB == null)
                return false;

            return playerGrupoAB.GrupoABPack == (int)GrupoABPack.UNDEFINED
                || playerGrupoAB.GrupoABPack == (int)GrupoABPack.BUY_PACKS_AND_SUB
                || playerGrupoAB.GrupoABPack == (int)GrupoABPack.SUB_ONLY;
        }

        /// <summary>
        /// A missing group record or missing DNA gives false, even though UNDEFINED alone would
        /// allow it. Because &amp;&amp; binds tighter than ||, the last clause needs both value 3
        /// and dna.VeRwd: DDRwd 3 with VeRwd false gives false, 0 or 1 gives true, and 2 gives
        /// false.
        /// </summary>
        public static bool CanSeeDoubleDailyReward()
        {
            PlayerGrupoAB playerGrupoAB = GetNullable();

            if (playerGrupoAB == null)
                return false;

            PlayerDna dna = DnaService.Get();

            if (dna == null)
                return false;

            return playerGrupoAB.DDRwd == (int)GrupoABDDRwd.UNDEFINED
                || playerGrupoAB.DDRwd == (int)GrupoABDDRwd.SEMPRE_VE
                || playerGrupoAB.DDRwd == (int)GrupoABDDRwd.VE_CASO_VE_RWD && dna.VeRwd;
        }

        /// <summary>
        /// A missing record hides the toggle. A stored 0 or 1 shows it, and any other value hides
        /// it.
        /// </summary>
        public static bool CanSeeHardModeToggle()
        {
            PlayerGrupoAB playerGrupoAB = GetNullable();

            if (playerGrupoAB == null)
                return false;

            return playerGrupoAB.HardModeToggle == (int)GrupoABHardModeToggle.UNDEFINED
                || playerGrupoAB.HardModeToggle == (int)GrupoABHardModeToggle.VE_NORMAL;
        }

        /// <summary>
        /// Only a stored NoPacks value of 2 hides packs; every other value, including UNDEFINED,
        /// shows them.
        /// </summary>
        public static bool CanSeePacks()
        {
            PlayerGrupoAB playerGrupoAB = Get();

            if (playerGrupoAB == null)
                return false;

            return !(playerGrupoAB.NoPacks == (int)GrupoABNoPacks.NAO_VE_PACKS);
        }

        /// <summary>
        /// Unlike the other queries, UNDEFINED hides the banner here; only a stored value of 2
        /// shows it.
        /// </summary>
        public static bool CanSeeBanner()
        {
            PlayerGrupoAB playerGrupoAB = Get();

            if (playerGrupoAB == null)
                return false;

            return playerGrupoAB.Banner == (int)GrupoABBanner.VE;
        }
    }
}
