/*
 * Keeps the locally stored home theme record in step with the server and downloads its asset
 * bundle. Update posts the current country code and passes the first returned record, or null when
 * none came back, to RefreshHomeTematica. That method deletes all stored records when it gets
 * null, and otherwise replaces the stored record only when the new one is newer or for another
 * country. Every refresh path stores a version marker in UserDefaultsService, which CheckLocal
 * compares with the running app's version code. GetHomeTematicaAssetBundle builds the bundle
 * address from the stored record and a device-specific suffix.
 */
using Velrolia.CodyCross.DataMapper;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util.Network;
using System;
using System.Linq;
using UnityEngine;

namespace Velrolia.CodyCross.Service
{
    public class HomeTematicaService : BaseService
    {
        static readonly string CONTROLLER = "HomeTematica";
        static readonly string ACTION_UPDATE = CONTROLLER + "/";

        public static void Update(Action<bool> callback = null)
        {
            string country = CountryService.GetCountry().CountryCode;

            // POST Params
            WWWForm requestParams = new WWWForm();
            requestParams.AddField("country", country);

            Post(ACTION_UPDATE, requestParams, response =>
            {
                if (response is null || !response.Ok)
                {
                    if (callback != null)
                        callback(false);
                }
                else
                {
                    HomeTematica record = response.Records.Count() > 0 ?
                        new HomeTematica(ParseRecord(response, 0)) : null;
                    RefreshHomeTematica(record);

                    if (callback != null)
                        callback(true);
                }
            });
        }

        static void RefreshHomeTematica(HomeTematica homeTematica)
        {
            if (homeTematica is null)
            {
                using (var session = new Session())
                using (var transaction = session.BeginTransaction())
                {
                    session.DeleteAll<HomeTematica>();
                    transaction.Commit();
                }
            }
            else
            {
                HomeTematica oldTematica = GetHomeTematicaLocal();

                if (oldTematica != null)
                {
                    // The old record is kept when it is for the same country and at least as new.
                    // For example, stored version 5 with new version 5 keeps the old record, while
                    // new version 6, or any version for a different country, replaces it.
                    if (oldTematica.Country == homeTematica.Country &&
                        oldTematica.Versao >= homeTematica.Versao)
                    {
                        // The marker is stored even when nothing changes, so CheckLocal passes
                        // after any completed refresh.
                        UserDefaultsService.SetLastUpdateVersionForHomeTematica();
                        return;
                    }
                }

                // Delete and save are committed in one transaction, so at most the new record
                // remains.
                using (var session = new Session())
                using (var transaction = session.BeginTransaction())
                {
                    session.DeleteAll<HomeTematica>();
                    session.Save(homeTematica);
                    transaction.Commit();
                }
            }

            UserDefaultsService.SetLastUpdateVersionForHomeTematica();
        }

        public static HomeTematica GetHomeTematicaLocal()
        {
            string country = CountryService.GetCountry().CountryCode;

            HomeTematica finalHomeTematica = null;
            using (var session = new Session())
            {
                var homeTematicaRepository = new HomeTematicaRepository(session);
                finalHomeTematica = homeTematicaRepository.GetByCountry(country);
            }
            return finalHomeTematica;
        }

        public static void GetHomeTematicaAssetBundle(Action<AssetBundleCache, string> callback)
        {
            HomeTematica tematica = GetHomeTematicaLocal();

            // Without a stored record for the current country, the callback gets a null cache and
            // an error text, and no download starts.
            if (tematica is null)
            {
                callback(null, "home tematica is null");
                return;
            }

            // On a phone the address is Url + ".2x.cody". On a tablet it is Url + ".wide.cody", or
            // Url + ".wide1x.cody" when memory is low. The record's Versao is passed to the loader
            // together with a per-country bundle name.
            string url = tematica.Url + GetVariantSuffix() + ".cody";
            string abName = "home-tematica-" + tematica.Country;

            AssetBundleDownloadService.LoadAssetBundle(abName,
                                                       url,
                                                       tematica.Versao,
                (cache, error) =>
                {
                    if (!String.IsNullOrEmpty(error))
                    {
                        callback(cache, error);
                        return;
                    }

                    callback(cache, error);
                },
                progress => { });
        }

        static string GetVariantSuffix()
        {
            string variant = string.Empty;

            if (Util.Device.Device.IsTablet)
            {
                variant += ".wide";
                if (Util.Device.Device.IsLowMemory())
                {
                    variant += "1x";
                }
            }
            else
            {
                variant += ".2x";
            }

            return variant;
        }

        /// <summary>
        /// True only when the marker from the last refresh equals the running version code, so
        /// after an app update the local theme counts as unchecked until Update succeeds.
        /// </summary>
        public static bool CheckLocal()
        {
            int updateVersionLocal = UserDefaultsService.GetLastUpdateVersionForHomeTematica();
            int updateVersionTarget = DeviceInfo.GetVersionCode();

            if (updateVersionLocal != updateVersionTarget)
            {
                return false;
            }

            return true;
        }
    }
}
