// Stand-in for Fungus's FungusManager and MusicManager (with the project's SetVolumeByMixer): music kept as state on an AudioSource.
using System.Collections;
using UnityEngine;

namespace Fungus
{
    public class FungusManager : MonoBehaviour
    {
        static FungusManager instance;
        public MusicManager MusicManager { get; private set; }

        public static FungusManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("FungusManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<FungusManager>();
                }
                return instance;
            }
        }

        void Awake()
        {
            MusicManager = GetComponent<MusicManager>();
            if (MusicManager == null) MusicManager = gameObject.AddComponent<MusicManager>();
        }
    }

    public class MusicManager : MonoBehaviour
    {
        AudioSource audioSource;

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null) audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.loop = true;
        }

        // With a fade, the current music fades out over fadeDuration before the clip starts.
        public void PlayMusic(AudioClip musicClip, bool loop, float fadeDuration, float atTime)
        {
            if (audioSource == null || audioSource.clip == musicClip) return;
            StopAllCoroutines();
            // atTime is ignored here, so the clip starts from its beginning. Fungus sets the
            // source's time to atTime before playing.
            if (fadeDuration == 0f) Play(musicClip, loop);
            else StartCoroutine(FadeThenPlay(musicClip, loop, fadeDuration));
        }

        IEnumerator FadeThenPlay(AudioClip musicClip, bool loop, float fadeDuration)
        {
            // This only waits; Fungus turns the volume down over the same time before switching
            // clips.
            yield return new WaitForSeconds(fadeDuration);
            Play(musicClip, loop);
        }

        void Play(AudioClip musicClip, bool loop)
        {
            audioSource.clip = musicClip;
            audioSource.loop = loop;
            audioSource.Play();
        }

        public void StopMusic()
        {
            StopAllCoroutines();
            audioSource.Stop();
            audioSource.clip = null;
        }

        public void SetVolumeByMixer(float volume) { audioSource.volume = volume; }
    }
}
