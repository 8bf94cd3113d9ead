/*
 * Reads Country documents from the session's database. FindAll returns the collection's
 * IEnumerable as it is, not copied into a List.
 */
using System.Collections.Generic;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class CountryRepository
    {
        public CountryRepository(Session session)
        {
            Collection = session.Database.GetCollection<Country>();
        }
        private ILiteCollection<Country> Collection { get; set; }
        
        public IEnumerable<Country> FindAll()
        {
            return Collection.FindAll();
        }
        
    }
}
