/*
 * Treats the FacebookUser collection as a single-record store: Get returns the first stored
 * document, or the type's default when none is stored.
 */
using System.Linq;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class FacebookUserRepository
    {
        public FacebookUserRepository(Session session)
        {
            Collection = session.Database.GetCollection<FacebookUser>();
        }
        
        private ILiteCollection<FacebookUser> Collection { get; set; }

        public FacebookUser Get()
        {
            return Collection.FindAll().FirstOrDefault();
        }
        
    }
}
