/*
 * Manages ImageDiskCache documents: it finds and deletes them by string key and runs two queries
 * for expired entries. Both queries measure the current time in whole seconds since the given
 * epoch, which is taken in ticks, and compare it with DateAccessed plus Lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ImageDiskRepository
    {
        public ImageDiskRepository(Session session)
        {
            Collection = session.Database.GetCollection<ImageDiskCache>();
        }
        private ILiteCollection<ImageDiskCache> Collection { get; set; }

        public ImageDiskCache FindById(string key)
        {
            return Collection.FindById(key);
        }

        public void Delete(string key)
        {
            Collection.Delete(key);
        }

        public List<ImageDiskCache> GetOldCacheItems(long epoch)
        {
            // Converts the gap between now and the epoch from ticks into whole seconds, so
            // DateAccessed and Lifetime must be seconds on the same scale. Example: 90 seconds
            // after the epoch, an entry with DateAccessed 30 and Lifetime 50 is old, because 80 <
            // 90.
            var now = ((DateTime.Now.Ticks - epoch) / TimeSpan.TicksPerSecond);
            // Every document is loaded and then filtered in memory.
            var images = Collection.FindAll()
                .Where(m => m.DateAccessed + m.Lifetime < now)
                .ToList();
            return images;
        }

        /// <summary>
        /// Runs the same test with twice the lifetime: with the numbers above, 30 + 100 = 130 is
        /// not below 90, so that entry is old but not very old.
        /// </summary>
        public List<ImageDiskCache> GetVeryOldCacheItems(long epoch)
        {
            var now = ((DateTime.Now.Ticks - epoch) / TimeSpan.TicksPerSecond);
            var images = Collection.FindAll()
                .Where(m => m.DateAccessed + (2 * m.Lifetime) < now)
                .ToList();
            return images;
        }
    }
}
