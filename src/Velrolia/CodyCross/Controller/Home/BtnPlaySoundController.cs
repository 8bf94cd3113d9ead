/*
 * Plays one of three inspector-assigned clips (click, entry, loop) through the shared
 * SoundManager.Instance, one public method per clip.
 */
using Velrolia.CodyCross.Controller.Sound;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Home
{
    public class BtnPlaySoundController : MonoBehaviour
    {
        public AudioClip clickSound;
        public AudioClip entrySound;
        public AudioClip loopSound;
        public void OnClick()
        {
            SoundManager.Instance.PlaySound(clickSound);
        }

        public void PlayButtonEntrySound()
        {
            SoundManager.Instance.PlaySound(entrySound);
        }

        public void PlayButtonLoopSound()
        {
            SoundManager.Instance.PlaySound(loopSound);
        }
    }
}
