/*
 * Gives access to the AdConfig collection of the session's database. Get returns the first stored
 * document, or the type's default when none is stored.
 */
namespace Velrolia.CodyCross.DataMapper.Repository
{
    using CodyCross.Domain;
    using LiteDB;
    using System.Linq;

    public class AdConfigRepository
    {
        public AdConfigRepository(Session session)
        {
            Collection = session.Database.GetCollection<AdConfig>();
        }

        private ILiteCollection<AdConfig> Collection { get; set; }

        public AdConfig Get()
        {
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
