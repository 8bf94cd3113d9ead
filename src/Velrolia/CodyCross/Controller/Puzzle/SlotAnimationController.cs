/*
 * Wraps an animated slot effect. Setup places and resizes it over a slot, and the Start methods
 * fire animator triggers. Once disabled, the object destroys itself when it is enabled again, so
 * an effect is not replayed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Puzzle
{
	public class SlotAnimationController : MonoBehaviour
	{
		private Animator Animator { get; set; }

		private bool WasDisabled { get; set; }

		private void Awake()
		{
			Animator = GetComponent<Animator>();
		}

		private void OnDisable()
		{
			WasDisabled = true;
		}

		private void OnEnable()
		{
			if (WasDisabled)
			{
				Destroy(gameObject);
			}
		}

		public SlotAnimationController Setup(Transform parent, Vector2 position, float scaleX, float scaleY)
		{
			transform.SetParent(parent, false);

			var rectTransform = GetComponent<RectTransform>();
			// Scales the prefab's own size by the given factors; for example, a rect 100 wide with
			// scaleX 1.5 becomes 150 wide.
			rectTransform.sizeDelta = new Vector2(rectTransform.rect.width * scaleX, rectTransform.rect.height * scaleY);

			transform.position = position;

			return this;
		}

		public void StartAnimarCorretoBurst()
		{
			Animator.SetTrigger("slot_correct_burst");
		}

		public void StartAnimarCorretoGlow()
		{
			Animator.SetTrigger("slot_correct_glow");
		}

		public void StartAnimarPuzzleComplete()
		{
			Animator.SetTrigger("slot_puzzle_complete");
		}
	}
}
