/*
 * Keeps, per pack Guid (the document id), a list of phase numbers, and merges further numbers into
 * it without duplicates.
 */
using LiteDB;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain
{
	public class ScheduledCompletarPackFase
	{
		[BsonId]
		public Guid Pack { get; set; }
		public List<int> Fases { get; set; }

		public ScheduledCompletarPackFase() {
			Pack = Guid.Empty;
			Fases = new List<int>();
		}

		public ScheduledCompletarPackFase(Guid pack, List<int> fases) : this() {
			Pack = pack;
			Fases = fases;
		}

		/// <summary>
		/// Merges through a HashSet union, so [1, 2] plus [2, 3] gives three entries; the order of
		/// the rebuilt list is not guaranteed.
		/// </summary>
		public void AdicionarFases(List<int> fases) {
			var fasesSet = new HashSet<int>(Fases);
			var novasFasesSet = new HashSet<int>(fases);
			fasesSet.UnionWith(novasFasesSet);
			Fases = new List<int>(fasesSet);
		}
	}
}
