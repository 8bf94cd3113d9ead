/*
 * Looks up ServerString documents by a string key used as their id, and counts them, through a
 * collection fetched once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ServerStringRepository
    {
        public ServerStringRepository(Session session)
        {
            Collection = session.Database.GetCollection<ServerString>();
        }
        private LiteDB.ILiteCollection<ServerString> Collection { get; set; }

        public ServerString GetServerString(string key)
        {
            // Default when the key is absent.
            return Collection.FindById(key);
        }

        public int Count()
        {
            return Collection.Count();
        }        
    }
}
