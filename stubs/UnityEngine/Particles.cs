// Stand-in for UnityEngine.ParticleSystem: no particles are made (while it plays it counts one); it plays, stops and keeps its module settings.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmitting = 1
    }

    public partial class ParticleSystem : Component
    {
        public partial struct MinMaxCurve
        {
            public float constantMax { get; set; }

            public MinMaxCurve(float constant) : this() { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public partial struct MinMaxGradient
        {
            /// <summary>
            /// The colour is dropped in this stub, so it cannot be read back from the gradient;
            /// Unity's constructor stores it as the gradient's single colour.
            /// </summary>
            public MinMaxGradient(Color color) : this() { }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        /// <summary>Settings shared by the modules (modules are views on their system, as in Unity).</summary>
        [Serializable]
        internal partial class Settings
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public MinMaxGradient startColor = Color.white;
            public float simulationSpeed = 1f;
            public MinMaxCurve rateOverTime = 10f;
        }

        public partial struct MainModule
        {
            readonly Settings s;
            internal MainModule(Settings s) { this.s = s; }
            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
        }

        public partial struct EmissionModule
        {
            readonly Settings s;
            internal EmissionModule(Settings s) { this.s = s; }
            public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
        }

        internal Settings settings = new Settings();
        [NonSerialized] bool _playing;
        [NonSerialized] bool _paused;
        [NonSerialized] float _time;

        public MainModule main { get { return new MainModule(settings); } }
        public EmissionModule emission { get { return new EmissionModule(settings); } }

        public bool isPlaying { get { return _playing && !_paused; } }
        public int particleCount { get { return isPlaying ? 1 : 0; } }

        internal override bool NeedsTick { get { return _playing && !_paused; } }

        internal override void EngineActivate() { if (settings.playOnAwake && !_playing) Play(false); }

        internal override void EngineTick(float dt)
        {
            _time += dt * settings.simulationSpeed;
            if (!settings.loop && _time >= settings.duration) { _playing = false; _time = settings.duration; }
        }

        ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { if (!p._playing) p._time = 0f; p._playing = true; p._paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        /// <summary>
        /// stopBehavior is ignored in this stub, and isPlaying turns false at once; in Unity,
        /// StopEmitting leaves isPlaying true until the particles already emitted have died.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem p in Systems(withChildren)) { p._playing = false; p._paused = false; } }
    }
}
