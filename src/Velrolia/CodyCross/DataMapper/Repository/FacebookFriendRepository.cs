/*
 * Reads FacebookFriend documents from the session's database, either copied into a List or as a
 * count.
 */
using System.Collections.Generic;
using System.Linq;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class FacebookFriendRepository
    {
        public FacebookFriendRepository(Session session)
        {
            Collection = session.Database.GetCollection<FacebookFriend>();
        }
        
        private ILiteCollection<FacebookFriend> Collection { get; set; }

        public List<FacebookFriend> FindAll()
        {
            return Collection.FindAll().ToList();
        }

        /// <summary>
        /// Asks the collection for its count directly, without loading the documents the way
        /// FindAll does.
        /// </summary>
        public int Count() {
            return Collection.Count();
        }

    }
}
