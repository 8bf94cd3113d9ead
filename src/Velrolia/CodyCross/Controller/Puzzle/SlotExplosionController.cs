/*
 * Plays a slot explosion. An animator trigger starts the animation, and PlayParticleEffects plays
 * both particle systems. The object is destroyed once a star-burst particle's start lifetime has
 * passed.
 */
using DG.Tweening;
using Velrolia.CodyCross.Util.Coroutine;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Puzzle
{
    public class SlotExplosionController : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem StarBurstEmitter;
        [SerializeField]
        private ParticleSystem WhiteSparksEmitter;

        public void PlayAnimationAndDie()
        {
            GetComponent<Animator>().SetTrigger("play_explosion");
        }

        public void PlayParticleEffects()
        {
            PlayWhiteSparks();
            PlayStarBurstAndDie();
        }

        private void PlayWhiteSparks()
        {
            WhiteSparksEmitter.Play();
        }

        private void PlayStarBurstAndDie()
        {
            StarBurstEmitter.Play();
            // Kill when done
            StartCoroutine(this.RunDelayed(StarBurstEmitter.main.startLifetime.constant, () =>
            {
                Destroy(gameObject);
            }));
        }
    }
}
