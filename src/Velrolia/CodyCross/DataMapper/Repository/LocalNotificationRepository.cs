/*
 * Reads every LocalNotification document from the session's database and copies the result into a
 * List.
 */
using System.Linq;
using System.Collections.Generic;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class LocalNotificationRepository
    {
        public LocalNotificationRepository(Session session)
        {
            Collection = session.Database.GetCollection<LocalNotification>();
        }

        private ILiteCollection<LocalNotification> Collection { get; set; }

        public List<LocalNotification> FindAll()
        {

            return Collection.FindAll().ToList();
        }

    }
}
