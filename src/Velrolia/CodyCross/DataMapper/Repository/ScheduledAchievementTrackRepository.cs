/*
 * Reads and removes ScheduledAchievementTrack documents: it can list them all, take the first one
 * FindAll yields, or delete one by its Guid id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.DataMapper.Repository
{
	public class ScheduledAchievementTrackRepository
	{
		public ScheduledAchievementTrackRepository (Session session)
		{
			Collection = session.Database.GetCollection<ScheduledAchievementTrack> ();
		}
		private ILiteCollection<ScheduledAchievementTrack> Collection { get; set; }

		public List<ScheduledAchievementTrack> FindAll ()
		{
			return Collection.FindAll ().ToList ();
		}

		/// <summary>
		/// Returns the type's default when the collection is empty.
		/// </summary>
		public ScheduledAchievementTrack FindFirst ()
		{
			return Collection.FindAll ().FirstOrDefault ();
		}

		public void Delete (Guid id)
		{
			Collection.Delete (id);
		}
		
	}
}
