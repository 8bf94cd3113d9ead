/*
 * Reads and deletes world summaries in the LiteDB collection of a Session's database, finding them
 * by number and language.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    /// <summary>
    /// World summaries, each identified by its number together with its language.
    /// </summary>
    public class MundoResumoRepository
    {
        public MundoResumoRepository(Session session)
        {
            Collection = session.Database.GetCollection<MundoResumo>();
        }
        private LiteDB.ILiteCollection<MundoResumo> Collection { get; set; }

        public IEnumerable<MundoResumo> FindAll()
        {
            return Collection.FindAll();
        }

        public MundoResumo GetMundoResumoByNumeroAndLanguage(int numero, Guid language)
        {
            // FindOne gives the first match, or null when no summary has this number in this
            // language.
            return Collection.FindOne(m => m.Numero == numero && m.Language == language);
        }

        public void DeleteMundoResumoByLanguage(Guid language)
        {
            // Removes every summary in the language, whatever its number; other languages keep
            // theirs.
            Collection.DeleteMany(m => m.Language == language);
        }
    }
}
