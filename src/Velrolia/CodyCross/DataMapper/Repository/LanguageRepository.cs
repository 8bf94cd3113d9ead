/*
 * Reads Language documents from the session's database. FindAll returns the collection's
 * IEnumerable as it is, not copied into a List.
 */
using System.Collections.Generic;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
	public class LanguageRepository
	{
		public LanguageRepository (Session session)
		{
			Collection = session.Database.GetCollection<Language> ();
		}

		private ILiteCollection<Language> Collection { get; set; }

		public IEnumerable<Language> FindAll ()
		{
			return Collection.FindAll ();
		}

	}
}
