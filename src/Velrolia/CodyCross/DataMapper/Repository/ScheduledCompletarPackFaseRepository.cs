/*
 * Reads ScheduledCompletarPackFase documents, one by Guid id or all as a List, from a collection
 * fetched once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ScheduledCompletarPackFaseRepository
    {
        public ScheduledCompletarPackFaseRepository(Session session)
        {
            Collection = session.Database.GetCollection<ScheduledCompletarPackFase>();
        }
        private LiteDB.ILiteCollection<ScheduledCompletarPackFase> Collection { get; set; }

        public ScheduledCompletarPackFase FindById(Guid id)
        {
            // Default when no document has that id.
            return Collection.FindById(id);
        }

        public List<ScheduledCompletarPackFase> FindAll()
        {
            // Materialises every document into a new List.
            return Collection.FindAll().ToList();
        }
    }
}
