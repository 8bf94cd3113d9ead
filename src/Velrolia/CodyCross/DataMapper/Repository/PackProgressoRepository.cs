/*
 * Reads PackProgresso documents, by Guid id or all at once, from a collection the Session's
 * Database supplies when the repository is built.
 */
using Velrolia.CodyCross.Domain;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class PackProgressoRepository
    {
        public PackProgressoRepository(Session session)
        {
            Collection = session.Database.GetCollection<PackProgresso>();
        }
        private LiteDB.ILiteCollection<PackProgresso> Collection { get; set; }

        public PackProgresso GetPackProgresso(Guid id)
        {
            return Collection.FindById(id);
        }

        public List<PackProgresso> FindAll()
        {
            // Materialises all documents into a List at once.
            return Collection.FindAll().ToList();
        }
    }
}
