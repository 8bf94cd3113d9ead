/*
 * Animates a letter jumping from one slot to another. Setup places it on the origin slot showing
 * the target's correct letter. AnimarPropagacao moves it to the target while the jump animation
 * plays. On arrival it stops the trail, refreshes the target slot, plays a sound, triggers the
 * vanish animation and destroys itself after the second clip's length.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Puzzle
{
	public class SlotPropagacaoController : MonoBehaviour
	{
		public Text Letter;
        public GameObject trailParticlesGO;

        [SerializeField]
		private AudioClip LandSound;

		private SlotController SlotOrigin { get; set; }

		private SlotController SlotTarget { get; set; }

		private Animator Animator { get; set; }

		private void Awake()
		{
			Animator = GetComponent<Animator>();
		}

		public void Setup(SlotController slotOrigin, SlotController slotTarget)
		{
			SlotOrigin = slotOrigin;
			SlotTarget = slotTarget;

			transform.position = SlotOrigin.transform.position;
			Letter.text = SlotTarget.Slot.LetraCorreta.ToUpper();

			if (Device.IsTablet)
			{
				Letter.resizeTextMaxSize = 30;
			}
		}

		public void AnimarPropagacao()
		{
			Animator.SetTrigger("slot_propagacao_jump");

			// The destination x comes from the target slot and y from its parent, both in local
			// coordinates.
			var bounceDestination =
				new Vector3(SlotTarget.transform.localPosition.x, SlotTarget.transform.parent.localPosition.y);

			// The move lasts as long as the controller's first clip, so the slide and that clip
			// take the same time.
			transform.DOLocalMove(bounceDestination, Animator.runtimeAnimatorController.animationClips[0].length)
				.OnComplete(() => {

                    var emission =
                        trailParticlesGO.GetComponent<ParticleSystem>().emission;
                    // Zero emission stops new trail particles while the existing ones play out.
                    emission.rateOverTime = 0;

                    SlotTarget.UpdateUI();

					SoundManager.Instance.PlaySound(LandSound);
					Animator.SetTrigger("slot_propagacao_sumir");

					// The delay is the length of the controller's second clip.
					Destroy(gameObject, Animator.runtimeAnimatorController.animationClips[1].length);
				});
		}
	}
}
