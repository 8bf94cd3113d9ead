/*
 * Lists, finds by Guid id, counts and deletes ScheduledConsumable documents in a collection
 * fetched once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ScheduledConsumableRepository
    {
        public ScheduledConsumableRepository(Session session)
        {
            Collection = session.Database.GetCollection<ScheduledConsumable>();
        }
        private LiteDB.ILiteCollection<ScheduledConsumable> Collection { get; set; }
        
        public List<ScheduledConsumable> FindAll()
        {
            return Collection.FindAll().ToList();
        }

        public ScheduledConsumable FindById(Guid id)
        {
            return Collection.FindById(id);
        }

        public int Count()
        {
            // Counts all documents in the collection, with no filter.
            return Collection.Count();
        }

        public void Delete(Guid id)
        {
            // LiteDB's bool for whether anything was removed is discarded.
            Collection.Delete(id);
        }       
    }
}
