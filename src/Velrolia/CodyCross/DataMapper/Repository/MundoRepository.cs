/*
 * Reads and deletes Mundo documents, identified by the pair Numero and Language. The get method
 * returns one document that matches the pair, while the delete method removes every match.
 */
using Velrolia.CodyCross.Domain;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class MundoRepository
    {
        public MundoRepository(Session session)
        {
            Collection = session.Database.GetCollection<Mundo>();
        }
        private ILiteCollection<Mundo> Collection { get; set; }

        public Mundo GetMundoByNumeroAndLanguage(int numero, Guid language)
        {
            return Collection.FindOne(m => m.Numero == numero && m.Language == language);
        }
        
        public void DeleteMundoByNumeroAndLanguage(int numero, Guid language)
        {
            Collection.DeleteMany(m => m.Numero == numero && m.Language == language);
        }

        public IEnumerable<Mundo> FindAll()
        {
            return Collection.FindAll();
        }
        /// <summary>
        /// Loads every Mundo and, in memory, walks its GruposDeFases and the Fases of each group
        /// looking for a Puzzle equal to the given Guid. It returns true if any phase in any world
        /// matches.
        /// </summary>
        public bool ExistsMundoWithPuzzleId(Guid puzzle)
        {
            var mundos = Collection.FindAll()
                .Where(m => m.GruposDeFases.Exists(g => g.Fases.Exists(f => f.Puzzle == puzzle)));
            return mundos.Count() > 0;
        }
    }
}
