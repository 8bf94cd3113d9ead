/*
 * Finds a Progresso document by a language Guid that serves as its id, in a collection taken once
 * from the Session's Database.
 */
using Velrolia.CodyCross.Domain;
using System;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ProgressoRepository
    {
        public ProgressoRepository(Session session)
        {
            Collection = session.Database.GetCollection<Progresso>();
        }
        private LiteDB.ILiteCollection<Progresso> Collection { get; set; }

        public Progresso Find(Guid LanguageId)
        {
            return Collection.FindById(LanguageId);
        }
    }
}
