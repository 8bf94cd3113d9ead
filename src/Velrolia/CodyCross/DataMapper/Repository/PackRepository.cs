/*
 * Reads Pack documents by Guid id, all at once, or most recently interacted first.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class PackRepository
    {
        public PackRepository(Session session)
        {
            Collection = session.Database.GetCollection<Pack>();
        }
        private LiteDB.ILiteCollection<Pack> Collection { get; set; }

        public Pack GetPack(Guid id)
        {
            return Collection.FindById(id);
        }

        public List<Pack> FindAll()
        {
            return Collection.FindAll().ToList();
        }

        public List<Pack> GetLastInteractedPacks(int howMany)
        {
            // Keeps LastInteractionTime above 0, sorts newest first in memory, then takes howMany:
            // times 5, 9 and 0 with howMany 1 yield only the pack at 9, and howMany of 0 or less
            // gives an empty list.
            return Collection.Find(
                LiteDB.Query.GT("LastInteractionTime", 0), 
                0, 
                int.MaxValue
                )
                .OrderByDescending(x => x.LastInteractionTime)
                .Take(howMany)
                .ToList();
        }
    }
}
