/*
 * Holds two read-only repositories, each taking its collection once from the Session's Database:
 * MundoCountdown is found by a language Guid, and MundoAsset by numeroDoMundo or listed whole.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    public class MundoCountdownRepository
    {
        public MundoCountdownRepository(Session session)
        {
            Collection = session.Database.GetCollection<MundoCountdown>();
        }
        private LiteDB.ILiteCollection<MundoCountdown> Collection { get; set; }

        public MundoCountdown GetMundoCountdown(Guid language)
        {
            // The language Guid is the document id, so there is one countdown per language.
            return Collection.FindById(language);
        }
    }
    public class MundoAssetRepository
    {
        public MundoAssetRepository(Session session)
        {
            Collection = session.Database.GetCollection<MundoAsset>();
        }
        private LiteDB.ILiteCollection<MundoAsset> Collection { get; set; }

        public MundoAsset GetMundoAsset(int numeroDoMundo)
        {
            return Collection.FindById(numeroDoMundo);
        }

        public IEnumerable<MundoAsset> FindAll()
        {
            // Hands back FindAll's enumeration without copying it, unlike the repositories that
            // return a List.
            return Collection.FindAll();
        }
    }
}
