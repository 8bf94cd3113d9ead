/*
 * Builds a scrolling row of pack buttons. Init resets the button list and adds one new button for
 * each pack summary, and AnimateUnlock later plays the unlock animation on every one of them.
 */
using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
	public class PackScrollViewController : MonoBehaviour
	{
		[SerializeField]
		private PackButtonController PackButtonPrefab;

		private List<PackButtonController> PackButtons;
		private PuzzlePackCollectionSceneController controller;

		public void Init(PuzzlePackCollectionSceneController controller, bool shouldShowBadge, List<PackResumo> puzzlePackResumos, Dictionary<Guid, PackProgresso> packProgress)
		{
			this.controller = controller;
			PackButtons = new List<PackButtonController>();
			foreach (PackResumo packResumo in puzzlePackResumos)
			{
				// Every summary's Id must be a key in packProgress, otherwise the indexer throws
				// KeyNotFoundException.
				AddPackButton(packResumo, packProgress[packResumo.Id], shouldShowBadge);
			}
		}

		/// <summary>
		/// Init must run first, because it creates PackButtons and sets controller.
		/// </summary>
		public void AddPackButton(PackResumo packResumo, PackProgresso packProgress, bool shouldShowBadge)
		{
			PackButtonController packButtonController = Instantiate(PackButtonPrefab);
			packButtonController.Init(packResumo, packProgress, shouldShowBadge, controller);

			// Buttons are placed under the ScrollRect content. The following scale reset undoes
			// any scaling that SetParent applies to keep the world position.
			packButtonController.transform.SetParent(GetComponent<ScrollRect>().content.transform);
			packButtonController.transform.localScale = Vector3.one;

			PackButtons.Add(packButtonController);
		}

		public void AnimateUnlock()
		{
			foreach(PackButtonController packButton in PackButtons)
			{
				packButton.AnimateUnlock();
			}
		}

		private void OnDestroy()
		{
			PackButtons = null;
		}
	}
}
