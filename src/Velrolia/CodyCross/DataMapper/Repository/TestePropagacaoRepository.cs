/*
 * Fetches the TestePropagacao document stored under the fixed id TestePropagacao.IdValue, from a
 * collection taken once from the Session's Database.
 */
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class TestePropagacaoRepository
    {
        public TestePropagacaoRepository(Session session)
        {
            Collection = session.Database.GetCollection<TestePropagacao>();
        }
        private LiteDB.ILiteCollection<TestePropagacao> Collection { get; set; }

        public TestePropagacao Get()
        {
            // Default if none is stored there.
            return Collection.FindById(TestePropagacao.IdValue);
        }
    }
}
