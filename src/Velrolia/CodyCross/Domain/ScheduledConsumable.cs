/*
 * Holds a record id and the Guid of a puzzle, set through the second constructor.
 */
using LiteDB;
using System;

namespace Velrolia.CodyCross.Domain {
	public class ScheduledConsumable {

		public Guid Id { get; set; }
		public Guid Puzzle { get; set; }

		public ScheduledConsumable() {
			Id = new Guid();
			Puzzle = Guid.Empty;
		}

		public ScheduledConsumable(Guid puzzleId) : this() {
			Puzzle = puzzleId;
		}
	}
}
