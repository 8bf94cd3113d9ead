/*
 * Reads the PlayerGrupoAB document from a collection fetched once from the Session's Database;
 * GetPlayerGrupoAB gives the first stored document or default, and the class is internal to its
 * assembly.
 */
using System.Linq;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    class PlayerGrupoABRepository
    {
        public PlayerGrupoABRepository(Session session)
        {
            Collection = session.Database.GetCollection<PlayerGrupoAB>();
        }

        private ILiteCollection<PlayerGrupoAB> Collection { get; set; }

        public PlayerGrupoAB GetPlayerGrupoAB()
        {
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
