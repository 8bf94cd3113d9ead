/*
 * Reads and removes ScheduledDnaInfoTrack documents: it can list them all copied into a List, take
 * the first one FindAll yields, or delete one by its Guid id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ScheduledDnaInfoTrackRepository
    {
        public ScheduledDnaInfoTrackRepository(Session session)
        {
            Collection = session.Database.GetCollection<ScheduledDnaInfoTrack>();
        }

        private ILiteCollection<ScheduledDnaInfoTrack> Collection { get; set; }

        public List<ScheduledDnaInfoTrack> FindAll()
        {
            return Collection.FindAll().ToList();
        }

        /// <summary>
        /// Returns the type's default when the collection is empty.
        /// </summary>
        public ScheduledDnaInfoTrack FindFirst()
        {
            return Collection.FindAll().FirstOrDefault();
        }

        public void Delete(Guid id)
        {
            // Deleting an id that matches no document has no effect on the collection.
            Collection.Delete(id);
        }

    }
}
