/*
 * Reads the Promo document from a collection fetched once from the Session's Database; the class
 * is internal to its assembly.
 */
using Velrolia.CodyCross.Domain;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
	class PromoRepository
	{
		public PromoRepository(Session session)
		{
			Collection = session.Database.GetCollection<Promo>();
		}
		private LiteDB.ILiteCollection<Promo> Collection { get; set; }

        public Promo GetPromo()
        {
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
