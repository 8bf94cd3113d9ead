/*
 * Lists every Product document, materialised into a List, from a collection fetched once from the
 * Session's Database; an empty collection yields an empty list, not null.
 */
using Velrolia.CodyCross.Domain;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ProductRepository
    {
        public ProductRepository(Session session)
        {
            Collection = session.Database.GetCollection<Product>();
        }
        private LiteDB.ILiteCollection<Product> Collection { get; set; }

        public List<Product> FindAll()
        {
            return Collection.FindAll().ToList();
        }
    }
}
