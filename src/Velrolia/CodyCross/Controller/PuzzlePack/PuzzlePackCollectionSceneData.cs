/*
 * Scene data for the "PuzzlePackCollection" scene. It holds an optional pack id (Guid.Empty when
 * none is given) and a collect-modal flag that starts false.
 */
using System;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
	public class PuzzlePackCollectionSceneData : GameManager.SceneData
	{
		public Guid packId;
		public bool CollectModalShown;

		public PuzzlePackCollectionSceneData(Guid packId) : base("PuzzlePackCollection")
		{
			this.packId = packId;
			this.CollectModalShown = false;
		}

		public PuzzlePackCollectionSceneData() : base("PuzzlePackCollection")
		{
			this.packId = Guid.Empty;
			CollectModalShown = false;
		}
	}
}
