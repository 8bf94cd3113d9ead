/*
 * Reads Device documents from a collection fetched once from the Session's Database; there are no
 * write methods.
 */
using Velrolia.CodyCross.Domain;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class DeviceRepository
    {
        public DeviceRepository(Session session)
        {
            Collection = session.Database.GetCollection<Device>();
        }
        private LiteDB.ILiteCollection<Device> Collection { get; set; }

        public Device GetDevice()
        {
            // Takes the first document FindAll yields, or default when the collection is empty.
            return Collection.FindAll().FirstOrDefault();
        }

        public List<Device> FindAll()
        {
            return Collection.FindAll().ToList();
        }
    }
}
