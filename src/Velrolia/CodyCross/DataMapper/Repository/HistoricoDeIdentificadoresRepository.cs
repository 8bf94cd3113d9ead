/*
 * Looks up HistoricoDeIdentificadores documents by integer id in a collection taken from the
 * Session's Database when the repository is built.
 */
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class HistoricoDeIdentificadoresRepository
    {
        public HistoricoDeIdentificadoresRepository(Session session)
        {
            Collection = session.Database.GetCollection<HistoricoDeIdentificadores>();
        }
        private LiteDB.ILiteCollection<HistoricoDeIdentificadores> Collection { get; set; }

        public HistoricoDeIdentificadores Find(int id)
        {
            // Returns default when no document has that id.
            return Collection.FindById(id);
        }
    }
}
