// Stand-in for the Unity engine (UnityEngine): audio sources, clips and the listener. No sound: a source is playing until its clip's length has passed at its pitch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Blank placeholder art: a clip with a name and a length, no samples.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples => (int)(length * frequency);
        /// <summary>
        /// This stub fixes these at 44100 Hz and one channel, whatever Create was given; Unity
        /// reports the clip's own frequency and channel count.
        /// </summary>
        public int frequency => 44100;
        public int channels => 1;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }


    public class AudioSource : Behaviour
    {
        private float _startedAt = float.NegativeInfinity;
        private bool _playing;
        private float _startedPitch = 1f;
        private static readonly List<(AudioClip clip, float at, float length)> OneShots = new List<(AudioClip, float, float)>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;

        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null) return false;
                if (loop) return true;
                float p = Mathf.Max(Mathf.Abs(_startedPitch), 0.01f);
                if (Time.unscaledTime - _startedAt >= clip.length / p) _playing = false;
                return _playing;
            }
        }
        public float time
        {
            get => isPlaying ? (Time.unscaledTime - _startedAt) * Mathf.Abs(_startedPitch) % Mathf.Max(clip.length, 0.0001f) : 0f;
            set => _startedAt = Time.unscaledTime - value / Mathf.Max(Mathf.Abs(pitch), 0.01f);
        }

        public void Play()
        {
            _playing = true;
            _startedAt = Time.unscaledTime;
            _startedPitch = pitch;
        }
        /// <summary>
        /// This stub ignores the delay and turns Pause into a Stop, losing the position. Unity
        /// waits the delay, given in samples, and keeps a paused source's position for UnPause.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() => _playing = false;
        public void Pause() => _playing = false;
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            OneShots.Add((c, Time.unscaledTime, c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)));
        }

        /// <summary>Host side: names of the clips sounding now, from sources and one-shots.</summary>
        public static IEnumerable<string> Playing()
        {
            OneShots.RemoveAll(s => Time.unscaledTime - s.at >= s.length);
            var fromSources = Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Where(s => s.isPlaying).Select(s => s.clip.name);
            return fromSources.Concat(OneShots.Select(s => s.clip.name)).ToList();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

}
