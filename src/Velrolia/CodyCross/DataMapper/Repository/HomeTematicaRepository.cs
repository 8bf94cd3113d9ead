/*
 * Finds the HomeTematica document whose Country field equals the given string. If several match,
 * only one is returned; if none match, the type's default is returned.
 */
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class HomeTematicaRepository
    {
        public HomeTematicaRepository(Session session)
        {
            Collection = session.Database.GetCollection<HomeTematica>();
        }

        private ILiteCollection<HomeTematica> Collection { get; set; }

        public HomeTematica GetByCountry(string country)
        {
            return Collection.FindOne(Query.EQ("Country", country));
        }
    }
}
