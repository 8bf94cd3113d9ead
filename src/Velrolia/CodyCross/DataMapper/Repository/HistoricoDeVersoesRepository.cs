/*
 * Looks up HistoricoDeVersoes documents by integer id in a collection taken once from the
 * Session's Database.
 */
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class HistoricoDeVersoesRepository
    {
        public HistoricoDeVersoesRepository(Session session)
        {
            Collection = session.Database.GetCollection<HistoricoDeVersoes>();
        }
        private LiteDB.ILiteCollection<HistoricoDeVersoes> Collection { get; set; }

        public HistoricoDeVersoes Find(int id)
        {
            // Returns default when no document carries that id.
            return Collection.FindById(id);
        }
    }
}
