/*
 * Keeps one persistent audio object that plays one-shot effects through one source and background
 * music through another, gated by Sound and Music flags that Init copies from the player's device
 * record. Every music change goes through ChangeMusicSourceClip: named tracks are first loaded
 * asynchronously from Resources, a playing track fades out and is unloaded, and the new clip
 * starts at a random point and fades in. The two fade coroutines share IsFadingOut, so starting
 * one ends the loop of the other. SwitchMusic records the outgoing clip's name so
 * SwitchToPreviousMusic can return to it.
 */
using System.Collections;
using UnityEngine;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Controller.Sound
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; later copies destroy their own GameObject, so
        /// calls through Instance reach the first one.
        /// </summary>
        public static SoundManager Instance = null;

        [SerializeField] private AudioSource efxSource;
        [SerializeField] private AudioSource musicSource;
        [SerializeField] private AudioClip defaultClickSound;
        [SerializeField] private AudioClip DefaultToggleSound;
        /// <summary>
        /// Bounds for the random pitch set by RandomizeSfx; a pitch of 1 is normal speed, so
        /// effects vary by up to 5 percent either way.
        /// </summary>
        private float lowPitchRange = 0.95f;
        private float highPitchRange = 1.05f;
        /// <summary>
        /// Name of the clip on the music source before the last saving SwitchMusic call, or the
        /// sentinel "NoMusic" when no clip was loaded; SwitchToPreviousMusic reads it.
        /// </summary>
        private string PreviousMusicName
        {
            get;
            set;
        }

        /// <summary>
        /// Effects flag; PlaySound returns early while it is false.
        /// </summary>
        public bool Sound
        {
            get;
            private set;
        }
        /// <summary>
        /// Music flag; PlayMusic and ResumeMusic do nothing while it is false, but clip changes and
        /// fades still run.
        /// </summary>
        public bool Music
        {
            get;
            private set;
        }

        /// <summary>
        /// FadeOutMusic sets this and FadeInMusic clears it, and each fade loop stops once the
        /// other has flipped it.
        /// </summary>
        private bool IsFadingOut
        {
            get;
            set;
        }

        public enum Musics
        {
            NONE,
            HOME,
            GAMEPLAY,
            MAPS,
            SETTINGS
        }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
                if (Instance != this)
            {
                Destroy(gameObject);
            }

            // Keeps the object alive across scene loads, so the music source carries on between
            // scenes.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Both flags stay false until this copies them from the stored device settings, so nothing
        /// plays before Init.
        /// </summary>
        public void Init()
        {
            Domain.Device device = PlayerService.GetDevice();
            Sound = device.Sounds;
            Music = device.Music;
        }

        public void DoFadeOut()
        {
            StartCoroutine(FadeOutMusic());
        }

        public void SetMusic(bool music)
        {
            // The flag is set before resuming because ResumeMusic returns early while Music is
            // false.
            Music = music;

            if (music)
            {
                ResumeMusic();
            }
            else
            {
                PauseMusic();
            }
        }

        void PlayMusic()
        {
            if (!Music)
            {
                return;
            }

            musicSource.Play();
        }

        /// <summary>
        /// Applies an already loaded clip right away; with savePrevious true, the outgoing clip's
        /// name is recorded first.
        /// </summary>
        public void SwitchMusic(AudioClip clip, bool savePrevious = true)
        {
            if (savePrevious)
            {
                if (musicSource.clip != null)
                {
                    PreviousMusicName = musicSource.clip.name;
                }
                else
                {
                    PreviousMusicName = "NoMusic";
                }
            }

            ChangeMusicSourceClip(clip);
        }

        /// <summary>
        /// NONE clears the music at once; the other values map to a Resources path, and the clip is
        /// applied only when the asynchronous load finishes, one or more frames later. Passing
        /// false leaves PreviousMusicName untouched, which SwitchToPreviousMusic relies on so it
        /// does not overwrite the record it restores from.
        /// </summary>
        public void SwitchMusic(Musics newMusic, bool savePrevious = true)
        {
            if (savePrevious)
            {
                if (musicSource.clip != null)
                {
                    PreviousMusicName = musicSource.clip.name;
                }
                else
                {
                    PreviousMusicName = "NoMusic";
                }
            }

            string newMusicResourceName = string.Empty;

            switch (newMusic)
            {
                case Musics.HOME:
                    newMusicResourceName = ResourcesHash.Music.Home;
                    break;
                case Musics.GAMEPLAY:
                    newMusicResourceName = ResourcesHash.Music.Gameplay;
                    break;
                case Musics.MAPS:
                    newMusicResourceName = ResourcesHash.Music.Maps;
                    break;
                case Musics.SETTINGS:
                    newMusicResourceName = ResourcesHash.Music.Settings;
                    break;
                case Musics.NONE:
                    ChangeMusicSourceClip(null);
                    return;
            }

            // An enum value with no case leaves the path empty, and then nothing is loaded.
            if (newMusicResourceName != string.Empty)
            {
                StartCoroutine(LoadMusicResource(newMusicResourceName, (clip) =>
                {
                    ChangeMusicSourceClip(clip);
                }));
            }
        }

        /// <summary>
        /// Polls the request once per frame. The as cast gives null when the path holds no
        /// AudioClip, and a null clip then clears the music.
        /// </summary>
        IEnumerator LoadMusicResource(string musicPath, System.Action<AudioClip> callback)
        {
            ResourceRequest request = Resources.LoadAsync<AudioClip>(musicPath);

            while (request.isDone == false)
            {
                yield return null;
            }

            callback(request.asset as AudioClip);
        }

        private void ChangeMusicSourceClip(AudioClip newClip)
        {
            // When the source is not playing, the old clip is dropped at once with no fade.
            if (!musicSource.isPlaying)
            {
                if (musicSource.clip != null)
                {
                    // Unloading releases the previous track's audio data before the new clip
                    // replaces it.
                    Resources.UnloadAsset(musicSource.clip);
                }

                if (newClip != null)
                {
                    musicSource.clip = newClip;
                    // A random start offset means a 120-second track can begin anywhere from 0 to
                    // 120 seconds in.
                    musicSource.time = Random.Range(0f, newClip.length);
                    PlayMusic();
                    StartCoroutine(FadeInMusic());
                }
                else
                {
                    musicSource.clip = null;
                }
            }
            else
            {
                // While a track is playing, the swap waits until the fade-out ends, at zero volume
                // or cut short by a fade-in, and then runs the same unload, assign and fade-in
                // steps.
                StartCoroutine(FadeOutMusic(() =>
                {
                    if (musicSource.clip != null)
                    {
                        Resources.UnloadAsset(musicSource.clip);
                    }

                    if (newClip != null)
                    {
                        musicSource.clip = newClip;
                        musicSource.time = Random.Range(0f, newClip.length);
                        PlayMusic();
                        StartCoroutine(FadeInMusic());
                    }
                    else
                    {
                        musicSource.clip = null;
                    }
                }));
            }
        }

        /// <summary>
        /// Maps the stored clip name back to a track and switches without saving, so the record
        /// stays as it was; a name that matches no case does nothing.
        /// </summary>
        public void SwitchToPreviousMusic()
        {
            switch (PreviousMusicName)
            {
                case "home_ambient":
                    SwitchMusic(Musics.HOME, false);
                    break;
                case "track_gameplay":
                    SwitchMusic(Musics.GAMEPLAY, false);
                    break;
                case "track_maps":
                    SwitchMusic(Musics.MAPS, false);
                    break;
                case "track_chillout":
                    SwitchMusic(Musics.SETTINGS, false);
                    break;
                case "NoMusic":
                    SwitchMusic(Musics.NONE, false);
                    break;
            }
        }

        public void PauseMusic()
        {
            musicSource.Pause();
        }

        public void ResumeMusic()
        {
            if (!Music)
            {
                return;
            }

            if (musicSource.isPlaying)
            {
                musicSource.UnPause();
            }
            else
            {
                PlayMusic();
            }
        }

        public void StopMusic()
        {
            musicSource.Stop();
        }

        /// <summary>
        /// Lowers the volume by one unit per second, so from full volume the fade takes about one
        /// second, roughly 60 frames at 60 fps. The callback runs whether the loop ended at zero or
        /// because a fade-in cleared IsFadingOut.
        /// </summary>
        IEnumerator FadeOutMusic(System.Action callback = null)
        {
            IsFadingOut = true;

            while (musicSource.volume > 0f && IsFadingOut)
            {
                musicSource.volume -= 1f * Time.deltaTime;
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Raises the volume at the same rate up to 1. Clearing IsFadingOut first ends any fade-out
        /// loop still running, and if the volume is already 1 the loop never runs.
        /// </summary>
        IEnumerator FadeInMusic()
        {
            IsFadingOut = false;

            while (musicSource.volume < 1f && !IsFadingOut)
            {
                musicSource.volume += 1f * Time.deltaTime;
                yield return null;
            }
        }

        public void SetSound(bool sound)
        {
            Sound = sound;
        }

        public void PlayClickSound()
        {
            PlaySound(defaultClickSound);
        }

        public void PlayToggleSound()
        {
            PlaySound(DefaultToggleSound);
        }

        public void PlaySound(AudioClip clip)
        {
            if (!Sound)
            {
                return;
            }

            efxSource.PlayOneShot(clip);
        }

        /// <summary>
        /// Integer Random.Range excludes the upper bound, so three clips give an index from 0 to 2,
        /// and an empty array fails at index 0. The pitch stays on the effects source for later
        /// PlaySound calls and is set even when Sound is off.
        /// </summary>
        public void RandomizeSfx(params AudioClip[] clips)
        {
            int randomIndex = UnityEngine.Random.Range(0, clips.Length);
            float randomPitch = UnityEngine.Random.Range(lowPitchRange, highPitchRange);
            efxSource.pitch = randomPitch;
            PlaySound(clips[randomIndex]);
        }
    }
}
