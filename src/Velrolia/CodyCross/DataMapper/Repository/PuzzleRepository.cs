/*
 * Reads and deletes Puzzle documents by Guid id and queries their RandomBucket field: whether any
 * puzzle lacks one, which puzzles do, and which ids fall in an inclusive bucket range.
 */
using Velrolia.CodyCross.Domain;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class PuzzleRepository
    {
        public PuzzleRepository(Session session)
        {
            Collection = session.Database.GetCollection<Puzzle>();
        }
        private LiteDB.ILiteCollection<Puzzle> Collection { get; set; }

        public Puzzle GetPuzzle(Guid id)
        {
            return Collection.FindById(id);
        }

        public IEnumerable<Guid> FindAllIds()
        {
            // Loads whole documents only to project their ids, and the projection runs as the
            // caller enumerates.
            return Collection.FindAll().Select(p => p.Id);
        }

        public void Delete(Guid id)
        {
            Collection.Delete(id);
        }

        public bool AllPuzzlesHaveRandomBucket()
        {
            // Matching RandomBucket to null finds puzzles without a bucket, so no match gives
            // true, and an empty collection gives true as well.
            var query = Query.EQ("RandomBucket", null);
            var exist = Collection.Exists(query);

            return !exist;
        }

        public IEnumerable<Puzzle> GetPuzzlesWithoutRandomBuckets()
        {
            var query = Query.EQ("RandomBucket", null);
            return Collection.Find(query, 0, int.MaxValue);
        }

        public IEnumerable<Guid> GetPuzzlesIdsBetweenBuckets(int startBucket, int endBucket)
        {
            // Swaps reversed bounds, so (7, 3) queries the same range as (3, 7); both ends are
            // inclusive.
            if(startBucket > endBucket)
            {
                var temp = startBucket;
                startBucket = endBucket;
                endBucket = temp;
            }

            var queryStart = Query.GTE("RandomBucket", startBucket);
            var queryEnd = Query.LTE("RandomBucket", endBucket);
            var query = Query.And(queryStart, queryEnd);
            return Collection.Find(query, 0, int.MaxValue).Select(p => p.Id);
        }
    }
}
