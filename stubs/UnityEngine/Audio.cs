// Stand-in for the game engine's audio: nothing is heard; a source plays for its clip's length and the host sees each Play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float spatialBlend;
        public bool playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;

        // Audio keeps real time: a pause does not hold it.
        public bool isPlaying => playing && clip != null && isActiveAndEnabled && (loop || Engine.realTime - startedAt < clip.length);

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            startedAt = Engine.realTime;
            EngineHost.OnPlayed(this);
        }

        public void Stop() => playing = false;

        void OnEnable()
        {
            if (playOnAwake) Play();
        }

        void OnDisable() => playing = false;
    }

    public sealed class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        /// <summary>The last snapshot transitioned to (the stand-in's record of the mix).</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            exposed[name] = value;
            return true;
        }

        public bool ClearFloat(string name) => exposed.Remove(name);

        // A cleared parameter reads as the mixer's own level, 0 dB.
        public bool GetFloat(string name, out float value)
        {
            bool set = exposed.TryGetValue(name, out value);
            if (!set) value = 0;
            return true;
        }
    }

    public sealed class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        public void TransitionTo(float timeToReach) => audioMixer.currentSnapshot = this;
    }

    public sealed class AudioMixerGroup : Object { }
}
