/*
 * Reads the PlayerDna document from a collection taken once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class PlayerDnaRepository
    {
        public PlayerDnaRepository(Session session)
        {
            Collection = session.Database.GetCollection<PlayerDna>();
        }
        private LiteDB.ILiteCollection<PlayerDna> Collection { get; set; }

        public PlayerDna GetPlayerDna()
        {
            // The first document FindAll yields, or default if none is stored.
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
