/*
 * Gives access to the DnaConfig collection of the session's database. Get returns the first stored
 * document, or the type's default when none is stored.
 */
namespace Velrolia.CodyCross.DataMapper.Repository
{
    using CodyCross.Domain;
    using LiteDB;
    using System.Linq;

    public class DnaConfigRepository
    {
        public DnaConfigRepository(Session session)
        {
            Collection = session.Database.GetCollection<DnaConfig>();
        }

        private ILiteCollection<DnaConfig> Collection { get; set; }

        public DnaConfig Get()
        {
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
