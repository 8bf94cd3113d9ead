/*
 * Reads the Player document from a collection fetched once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class PlayerRepository
    {
        public PlayerRepository(Session session)
        {
            Collection = session.Database.GetCollection<Player>();
        }
        private LiteDB.ILiteCollection<Player> Collection { get; set; }

        public Player GetPlayer()
        {
            // Default when no Player is stored.
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
