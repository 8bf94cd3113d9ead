/*
 * Metadata for one cached image file, stored in LiteDB by Id. It holds the source URL, local path,
 * size, a validity flag, creation and access times, and a per-entry lifetime. Both the full
 * constructor and Update draw a new random lifetime, so entries written together usually get
 * different lifetimes.
 */
using LiteDB;
using System;
using System.IO;

namespace Velrolia.CodyCross.Domain
{
    public class ImageDiskCache
    {
        // Min/Max lifetime in s.
        private const int MIN_LIFETIME = 432000; // 5 days
        private const int MAX_LIFETIME = 864000; // 10 days

        public ImageDiskCache()
        {
            Valid = false;
            Url = string.Empty;
            Id = string.Empty;
            Path = string.Empty;
            DateCreated = 0;
            Size = 0;
            Lifetime = 0;
        }

        /// <summary>
        /// DateAccessed starts equal to dateCreated.
        /// </summary>
        public ImageDiskCache(string id, string url, string path, int dateCreated, int size, bool valid = true)
        {
            Valid = valid;
            Url = url;
            Id = id;
            Path = path;
            DateCreated = dateCreated;
            DateAccessed = dateCreated;
            Size = size;

            GetRandomLifetime();
        }

        [BsonId]
        public string Id { get; set; }

        public bool Valid { get; set; }

        public int DateCreated { get; set; }

        public int DateAccessed { get; set; }

        public string Url { get; set; }

        public string Path { get; set; }

        public int Size { get; set; }

        public int Lifetime { get; set; }

        /// <summary>
        /// Only clears the flag; the path and the other metadata are kept.
        /// </summary>
        public void Invalidate()
        {
            Valid = false;
        }

        internal void Update(string url, string path, int dateCreated, int size)
        {
            Valid = true;
            Url = url;
            Path = path;
            DateCreated = dateCreated;
            DateAccessed = dateCreated;
            Size = size;

            GetRandomLifetime();
        }

        private void GetRandomLifetime()
        {
            var rnd = new Random();
            // Random.Next excludes its upper bound, so Lifetime falls between 432000 and 863999.
            Lifetime = rnd.Next(MIN_LIFETIME, MAX_LIFETIME);
        }

        /// <summary>
        /// Both arguments are in ticks of 100 ns. A difference of 36,000,000,000 ticks gives 3600.
        /// The result is stored as an int of whole seconds, with any fraction dropped.
        /// </summary>
        internal void Touch(long dateAccessed, long epoch)
        {
            DateAccessed = (int)((dateAccessed - epoch) / TimeSpan.TicksPerSecond);
        }
    }
}
