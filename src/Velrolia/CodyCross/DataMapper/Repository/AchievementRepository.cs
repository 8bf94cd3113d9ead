/*
 * Reads Achievement documents from the session's database: it can list them all, find one by its
 * Identificador field, count those ready to be claimed, or list world achievements that are not
 * yet claimable. The count and the world list both depend on identifiers that start with
 * achievement.world. The world list also parses the number in square brackets that follows that
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class AchievementRepository
    {
        public AchievementRepository(Session session)
        {
            Collection = session.Database.GetCollection<Achievement>();
        }

        private ILiteCollection<Achievement> Collection { get; set; }

        public List<Achievement> FindAll()
        {
            return Collection.FindAll().ToList();
        }

        public Achievement FindByIdentificador(string identificador)
        {
            return Collection.FindOne(Query.EQ("Identificador", identificador));
        }

        /// <summary>
        /// Counts achievements that are claimable and not yet claimed, leaving out the two social
        /// ones. It then subtracts how many stored world achievements exceed the number of worlds
        /// for the language. Example: 12 claimable, 10 world achievements stored and 8 worlds give
        /// 12 - (10 - 8) = 10.
        /// </summary>
        public int CountClaimable(int worldAmountForCurrentLanguage)
        {
            BsonExpression claimable = Query.And(Query.EQ("Claimable", true), Query.EQ("Claimed", false));
            BsonExpression notSocial = Query.And(
                Query.Not("Identificador", "achievement.facebookshare"),
                Query.Not("Identificador", "achievement.facebookconnect")
            );
            
            BsonExpression query = Query.And(claimable, notSocial);

            // This counts every stored world achievement, claimable or not.
            int allWorldsLength = Collection.Count(Query.StartsWith("Identificador", "achievement.world."));
            // Stays at zero when fewer world achievements are stored than worlds exist, so the
            // result is never raised.
            int wrongWorldsCount = Math.Max(0, allWorldsLength - worldAmountForCurrentLanguage);

            return Collection.Count(query) - wrongWorldsCount;
        }

        public List<Achievement> GetMissingClaimableWorldAchievements(int worldBeingCompleted)
        {
            try
            {
                BsonExpression worldCompleteClaimable = Query.And(Query.EQ("Claimable", false), Query.Contains("Identificador", "achievement.world."));
                // Skip 0 and limit int.MaxValue return every matching document.
                List<Achievement> notClaimableAll = Collection.Find(worldCompleteClaimable, 0, int.MaxValue).ToList();

                // Matches only identifiers of the form achievement.world.[N]; group 1 holds the
                // digits of N.
                Regex regex = new Regex("^achievement\\.world\\.\\[([0-9]+)\\]$");
                for (int i = 0; i < notClaimableAll.Count; i++)
                {
                    Match match = regex.Match(notClaimableAll[i].Identificador);
                    if (match.Success)
                    {
                        // Example: with worldBeingCompleted 4, achievement.world.[5] is removed
                        // and achievement.world.[4] is kept.
                        if (int.Parse(match.Groups[1].Value) > worldBeingCompleted)
                        {
                            notClaimableAll.Remove(notClaimableAll[i]);
                            // Removing the item moves the next one into index i, so i is stepped
                            // back so that item is not skipped.
                            i--;
                        }
                    }
                    else
                    {
                        // Identifiers that do not match the pattern are logged but stay in the
                        // returned list.
                        bool identificadorExists = notClaimableAll != null && notClaimableAll.Count > i && notClaimableAll[i] != null && notClaimableAll[i].Identificador != null;
                        AnalyticsService.CrashlyticsLog("[ACHIEVEMENT] Not yet claimable achievement error for Identificador: " + (identificadorExists ? notClaimableAll[i].Identificador : "UNKNOWN IDENTIFICADOR"));
                    }
                }

                return notClaimableAll;
            }
            catch(Exception e)
            {
                // Any exception, including an int.Parse overflow on a very long digit run, is
                // reported and turned into an empty list.
                AnalyticsService.CrashlyticsCrash("Error getting claimable world complete events", e.Message, e.StackTrace);

                return new List<Achievement>();
            }
        }
    }
}
