/*
 * Guides the player toward a set of slots by looping a two-tap hand animation on the first slot,
 * then lighting each slot's glow in turn with a 0.02 second stagger, holding for a second and
 * turning them off the same way. StartGuide needs a non-empty list because the hand is placed on
 * its first slot. EndGuide turns off every glow and destroys the object, which also ends the
 * coroutine.
 */
using Velrolia.CodyCross.Controller.Puzzle;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.JogadaGuiada
{
    public class JogadaGuiadaPalavraMaeController : MonoBehaviour
    {
        [SerializeField] private GameObject CodyHand;
        private Animator CodyHandAnimator;
        private List<SlotController> SlotsParaAnimar { get; set; }

        public void StartGuide(List<SlotController> slots)
        {
            SlotsParaAnimar = slots;

            CodyHand.transform.position = SlotsParaAnimar[0].transform.position;
            CodyHandAnimator = CodyHand.GetComponent<Animator>();

            StartCoroutine(Animar());
        }

        public void EndGuide()
        {
            foreach (SlotController s in SlotsParaAnimar)
            {
                s.StopAnimarGlow();
            }

            Destroy(this.gameObject);
        }

        /// <summary>
        /// One cycle takes 2 seconds plus 0.04 seconds per slot; five slots give 2.2 seconds.
        /// </summary>
        public IEnumerator Animar()
        {
            while (true)
            {
                CodyHandAnimator.SetTrigger("cody_hand_normal");
                yield return new WaitForSeconds(0.25f);
                CodyHandAnimator.SetTrigger("cody_hand_pressed");
                yield return new WaitForSeconds(0.25f);

                CodyHandAnimator.SetTrigger("cody_hand_normal");
                yield return new WaitForSeconds(0.25f);
                CodyHandAnimator.SetTrigger("cody_hand_pressed");
                yield return new WaitForSeconds(0.25f);
                CodyHandAnimator.SetTrigger("cody_hand_normal");

                foreach (SlotController s in SlotsParaAnimar)
                {
                    s.StartAnimarGlow();
                    yield return new WaitForSeconds(0.02f);
                }

                yield return new WaitForSeconds(1f);

                foreach (SlotController s in SlotsParaAnimar)
                {
                    s.StopAnimarGlow();
                    yield return new WaitForSeconds(0.02f);
                }
            }
        }
    }
}
