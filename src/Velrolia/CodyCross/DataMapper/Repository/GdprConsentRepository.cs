/*
 * Treats the GdprConsent collection as a single-record store: Get returns the first stored
 * document, or the type's default when none is stored.
 */
namespace Velrolia.CodyCross.DataMapper.Repository
{
    using CodyCross.Domain;
    using LiteDB;
    using System.Linq;

    public class GdprConsentRepository
    {
        public GdprConsentRepository(Session session)
        {
            Collection = session.Database.GetCollection<GdprConsent>();
        }

        private ILiteCollection<GdprConsent> Collection { get; set; }

        public GdprConsent Get()
        {
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
