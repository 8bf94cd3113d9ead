/*
 * Keeps a single locally stored Promo in step with the server and answers display questions about
 * it. Update and Iniciar post the player's token (Iniciar also posts the stored promo's Id) and
 * pass the first returned record through Refresh, which replaces the stored promo while keeping
 * its HasShownAnimation flag. ShouldStartPromo, ShouldShowPromo and ShouldAnimateMapNag read the
 * stored promo, check it with CanSeePromo (player present, paid packs available, not a subscriber,
 * promo active), then compare its dates or puzzle threshold. CheckLocal compares the version
 * recorded by a successful Update with the device's current version code.
 */
using System;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.DataMapper.Repository;
using Velrolia.CodyCross.DataMapper;
using UnityEngine;
using Velrolia.CodyCross.Util.Network;
using Velrolia.CodyCross.Util.Device;

namespace Velrolia.CodyCross.Service
{
    public class PromoService : BaseService
    {
        private static String CONTROLLER = "Promo";
        private static String ACTION_GET = CONTROLLER + "/Get";
        private static String ACTION_INICIAR = CONTROLLER + "/Iniciar";
        private static String ACTION_RESET = CONTROLLER + "/Reset";

        /// <summary>
        /// The old promo is read before the delete, so its animation flag carries over; without
        /// this a refreshed promo would play the map nag again.
        /// </summary>
        private static Promo Refresh(Promo promoNovo)
        {
            Promo promoAntiga = GetPromo();

            if (promoAntiga != null)
            {
                promoNovo.HasShownAnimation = promoAntiga.HasShownAnimation;
            }

            using (Session s = new Session())
            using (Transaction tx = s.BeginTransaction())
            {
                // Deleting all promos before the save leaves the new promo as the only stored one
                // once the transaction commits.
                s.DeleteAll<Promo>();
                s.Save(promoNovo);
                tx.Commit();
            }

            return promoNovo;
        }

        public static void Update(Action<bool> callback = null)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("token", player.Token);
            Post(ACTION_GET, wwwForm, (response) =>
            {
                if (response != null && response.Ok)
                {
                    // A response with no records still counts as success: the stored promo is left
                    // unchanged, and the version is still recorded.
                    if (response.Records.Count > 0)
                    {
                        Promo promoNovo = new Promo(ParseRecord(response, 0));
                        Refresh(promoNovo);
                    }
                    // This recorded version is what CheckLocal compares with
                    // DeviceInfo.GetVersionCode, so a successful Update marks local promo data as
                    // current for this version.
                    UserDefaultsService.SetLastUpdateVersionForPromo();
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
            });
        }
        /// <summary>
        /// Needs both a player and a stored promo; the callback receives the refreshed promo, or
        /// null on any missing input or failed response. Each path invokes the callback, so it must
        /// not be null.
        /// </summary>
        public static void Iniciar(Action<Promo> callback)
        {
            Player player = PlayerService.GetPlayer();
            if (player == null)
            {
                callback(null);
                return;
            }
            Promo promo = GetPromo();
            if (promo == null)
            {
                callback(null);
                return;
            }

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("token", player.Token);
            wwwForm.AddField("promo", promo.Id);
            Post(ACTION_INICIAR, wwwForm, (response) =>
            {
                if (response != null && response.Ok && response.Records.Count > 0)
                {
                    promo = new Promo(ParseRecord(response, 0));
                    promo = Refresh(promo);
                    callback(promo);
                }
                else
                {
                    callback(null);
                }
            });
        }

        /// <summary>
        /// Invokes the callback right away and does nothing else.
        /// </summary>
        public static void Reset(Action callback)
        {
            callback();
        }

        private static Promo GetPromo()
        {
            Promo promo = null;
            using (Session s = new Session())
            {
                PromoRepository repository = new PromoRepository(s);
                promo = repository.GetPromo();
            }
            return promo;
        }

        public static DateTime GetPromoEndDate(String id)
        {
            Promo promo = GetPromo();
            // Reads from the single stored promo and dereferences it, so a promo must already be
            // stored.
            return promo.DuracaoDate;
        }

        private static Boolean CanSeePromo(Promo promo)
        {
            Player player = PlayerService.GetPlayer();
            return player != null
                && LanguageService.PacksPagosDisponiveisComGrupoAB()
                && !player.IsSubscriber()
                && promo.Active;
        }

        public static bool ShouldStartPromo(int puzzleNumber)
        {
            Promo promo = GetPromo();
            // A DuracaoDate of DateTime.MinValue marks a promo that has not started. With
            // MostrarAposPuzzle 5, puzzle 5 returns true and puzzle 4 returns false.
            return promo != null && CanSeePromo(promo) && promo.DuracaoDate.Equals(DateTime.MinValue) && promo.MostrarAposPuzzle <= puzzleNumber;
        }

        public static Promo ShouldShowPromo()
        {
            Promo promo = GetPromo();
            // A promo shows only while its end date is still in the future; one that has not
            // started holds MinValue, so it is not shown.
            if (promo != null && CanSeePromo(promo) && promo.DuracaoDate > DateTime.Now)
            {
                return promo;
            }
            return null;
        }
        public static bool ShouldAnimateMapNag()
        {
            Promo promo = GetPromo();
            // The nag runs once AnimarChamadaAposDate has passed and keeps running until
            // SetSeenAnimation sets the flag.
            return promo != null && CanSeePromo(promo) && promo.AnimarChamadaAposDate < DateTime.Now && !promo.HasShownAnimation;
        }
        public static void SetSeenAnimation()
        {
            Promo promo = GetPromo();

            // Assumes a promo is stored; the save runs outside any transaction.
            promo.HasShownAnimation = true;

            using (Session s = new Session())
            {
                s.Save<Promo>(promo);
            }
        }
        public static bool CheckLocal()
        {
            // Returns false when the last recorded version differs from the current one, for
            // example before any successful Update on this version.
            if (UserDefaultsService.GetLastUpdateVersionForPromo() != DeviceInfo.GetVersionCode()) {
                return false;
            }
            return true;
        }

        public static int GetPromoDiscountAmount()
        {
            // Like GetPromoFreeTokens, this dereferences the stored promo, so one must exist.
            return (GetPromo()).Desconto;
        }

        internal static string GetPromoFreeTokens()
        {
            return (GetPromo()).QuantidadeDeTokens.ToString();
        }
    }
}
