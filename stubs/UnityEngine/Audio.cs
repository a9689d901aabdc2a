// Stand-in for UnityEngine's AudioSource, AudioClip and UnityEngine.Audio's AudioMixer: playback kept as state only.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime, oneShotEnd = float.MinValue;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;

        // A clip that is not looping, or a one-shot, stops once its length has passed.
        public bool isPlaying
        {
            get { return (playing && clip != null && (loop || Time.time - startTime < clip.length)) || Time.time < oneShotEnd; }
        }
        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; oneShotEnd = float.MinValue; }
        public void PlayOneShot(AudioClip clip) { oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly AudioMixerGroup master = new AudioMixerGroup { name = "Master" };

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            // Only "Master" or an empty path finds a group here; Unity matches against every group
            // the mixer has.
            return subPath == "Master" || subPath == "" ? new[] { master } : new AudioMixerGroup[0];
        }
        /// <summary>
        /// Returns true for any name here; Unity returns false unless the mixer exposes that
        /// parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
    }
}
