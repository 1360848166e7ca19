// Stand-in for UnityEngine audio (AudioSource, AudioClip, UnityEngine.Audio.AudioMixer): holders of what is set, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [field: SerializeField] public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public float pitch { get; set; } = 1f;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        [SerializeField] float m_Volume = 1f;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public bool loop { get; set; }
        float _playUntil = -1f;

        /// <summary>Plays the clip from the start: playing until its length has passed (a looping or clipless source until Stop).</summary>
        public void Play() => _playUntil = loop || clip == null ? float.PositiveInfinity : Time.time + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
        public void Stop() => _playUntil = -1f;
        public bool isPlaying => Time.time < _playUntil;

        /// <summary>Host-facing: the clip of the last PlayOneShot, and how many were played.</summary>
        public AudioClip LastOneShot { get; private set; }
        public int OneShotCount { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            LastOneShot = clip;
            OneShotCount++;
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Holds the exposed parameters set on it.</summary>
    public class AudioMixer : Object
    {
        Dictionary<string, float> _values;
        Dictionary<string, float> Values => _values ??= new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            Values[name] = value;
            return true;
        }

        /// <summary>False when the parameter was never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return name != null && Values.TryGetValue(name, out value);
        }
    }
}
