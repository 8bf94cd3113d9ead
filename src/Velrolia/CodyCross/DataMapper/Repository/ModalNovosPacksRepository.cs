/*
 * Finds the ModalNovosPacks document whose Language Guid equals the argument, using a LINQ
 * expression that LiteDB turns into a query; if none matches, the type's default is returned.
 */
using System;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class ModalNovosPacksRepository
    {
        public ModalNovosPacksRepository(Session session)
        {
            Collection = session.Database.GetCollection<ModalNovosPacks>();
        }
        private ILiteCollection<ModalNovosPacks> Collection { get; set; }

        public ModalNovosPacks GetByLanguage(Guid Language){

            return Collection.FindOne(m => m.Language == Language);

        }

    }
}
