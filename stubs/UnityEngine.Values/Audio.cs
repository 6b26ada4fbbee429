// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource, AudioListener; nothing is heard, a source plays for its clip's length.
using System;

namespace UnityEngine
{
    /// <summary>A clip's length comes from its samples and frequency (AudioClip.Create); a blank placeholder clip lasts one second.</summary>
    public class AudioClip : Object
    {
        public int samples { get; private set; } = 44100;
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        float m_Volume = 1f, m_Pan, offset, playStart;
        bool playing, paused;

        public AudioClip clip { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public float panStereo { get => m_Pan; set => m_Pan = Mathf.Clamp(value, -1f, 1f); }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }

        static float Now => Time.unscaledTime;
        float Position => offset + (Now - playStart) * Math.Abs(pitch);

        /// <summary>True from Play until the clip's length has run out (never, when looping), at least for the rest of
        /// the frame Play was called in; false once stopped or paused.</summary>
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || (Now > playStart && Position >= clip.length))) { playing = false; offset = 0f; }
                return playing;
            }
        }

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (paused) return offset;
                if (!isPlaying || clip == null) return 0f;
                return loop && clip.length > 0f ? Position % clip.length : Math.Min(Position, clip.length);
            }
            set { offset = Math.Max(0f, value); playStart = Now; }
        }

        public void Play()
        {
            if (clip == null) return;
            offset = 0f;
            playing = true; paused = false; playStart = Now;
        }
        public void Play(ulong delay) => Play();
        public void Stop() { playing = false; paused = false; offset = 0f; }
        public void Pause()
        {
            if (!isPlaying) return;
            offset = time; playing = false; paused = true;
        }
        public void UnPause() { if (paused) { playing = true; paused = false; playStart = Now; } }

        /// <summary>Fire-and-forget play of a clip: it does not change clip, time or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
        }
    }

    public class AudioListener : Behaviour
    {
        static float m_Volume = 1f;
        static AudioListener() { Engine.ResetEvent += () => { m_Volume = 1f; pause = false; }; }
        public static float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public static bool pause { get; set; }
    }
}
