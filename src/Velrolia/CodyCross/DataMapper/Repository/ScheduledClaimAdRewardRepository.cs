/*
 * Takes the first ScheduledClaimAdReward document and deletes documents by Guid id, through a
 * collection fetched once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ScheduledClaimAdRewardRepository
    {
        public ScheduledClaimAdRewardRepository(Session session)
        {
            Collection = session.Database.GetCollection<ScheduledClaimAdReward>();
        }
        private LiteDB.ILiteCollection<ScheduledClaimAdReward> Collection { get; set; }

        public ScheduledClaimAdReward FindFirst()
        {
            // Default when the collection is empty.
            return Collection.FindAll().FirstOrDefault();
        }

        public void Delete(Guid id)
        {
            // LiteDB's bool for whether anything was removed is discarded, so an unknown id passes
            // silently.
            Collection.Delete(id);
        }
    }
}
