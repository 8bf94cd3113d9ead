/*
 * Pairs an id with a DnaInfo; the parameterless constructor starts Info as a new DnaInfo rather
 * than null.
 */
using LiteDB;
using System;

namespace Velrolia.CodyCross.Domain
{
	public class ScheduledDnaInfoTrack
	{
		public Guid Id { get; set; }
		public DnaInfo Info { get; set; }

		public ScheduledDnaInfoTrack()
		{
			Id = new Guid();
			Info = new DnaInfo();
		}

		public ScheduledDnaInfoTrack(DnaInfo info) : this()
		{
			Info = info;
		}
    }
}
