/*
 * Lists PackCollection documents and deletes those whose Language field equals a given Guid,
 * through a collection taken once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class PackCollectionRepository
    {
        public PackCollectionRepository(Session session)
        {
            Collection = session.Database.GetCollection<PackCollection>();
        }
        private LiteDB.ILiteCollection<PackCollection> Collection { get; set; }

        public IEnumerable<PackCollection> FindAll()
        {
            return Collection.FindAll();
        }

        public void DeleteCollectionsWithLanguage(Guid languageId) 
        {
            // The field name is a plain string, so it must match the stored Language field name
            // exactly.
            Collection.DeleteMany(LiteDB.Query.EQ("Language", languageId));
        }
    }
}
