// Stand-in for UnityEngine.AudioSource: sources "play" (reported on standard error) for the clip's length.
using System;

namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        /// <summary>Reports each started sound on standard error when true (host default).</summary>
        public static bool ReportPlays = true;

        public AudioClip clip { get; set; }
        /// <summary>
        /// Not clamped in this stub; Unity clamps volume to the range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        [NonSerialized] bool _playing;
        [NonSerialized] bool _paused;
        [NonSerialized] float _time;

        public bool isPlaying { get { return _playing && !_paused; } }

        internal override bool NeedsTick { get { return _playing && !_paused; } }

        internal override void EngineActivate() { if (playOnAwake && clip != null && enabled) Play(); }

        internal override void EngineTick(float dt)
        {
            _time += dt * Math.Abs(pitch);
            float len = clip == null ? 0f : clip.length;
            if (_time >= len)
            {
                if (loop && len > 0f) _time %= len;
                else { _playing = false; _time = 0f; }
            }
        }

        static void Report(string what, AudioClip c, AudioSource s)
        {
            if (ReportPlays) Console.Error.WriteLine("[Audio] " + what + " " + (c == null ? "(no clip)" : c.name) + " on " + s.name + (s.mute ? " (muted)" : "") + (s.loop ? " (loop)" : ""));
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            _playing = true;
            _paused = false;
            _time = 0f;
            Report("play", clip, this);
        }

        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        /// <summary>
        /// Ignores volumeScale, unlike Unity, which multiplies the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { if (isActiveAndEnabled) Report("play one shot", c, this); }
        public void Stop() { _playing = false; _paused = false; _time = 0f; }
    }

    public partial class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}
