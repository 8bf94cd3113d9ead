/*
 * Treats the GlobalSettings collection as a single-record store: Get returns the first stored
 * document, or the type's default when none is stored.
 */
using System.Linq;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class GlobalSettingsRepository
    {
        public GlobalSettingsRepository(Session session)
        {
            Collection = session.Database.GetCollection<GlobalSettings>();
        }
        
        private ILiteCollection<GlobalSettings> Collection { get; set; }
        
        public GlobalSettings Get()
        {
            return Collection.FindAll().FirstOrDefault();
        }
    }
}
