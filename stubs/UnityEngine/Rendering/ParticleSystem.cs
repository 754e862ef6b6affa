// Part of the engine stand-in (replaces Unity): ParticleSystem, which keeps whether it plays and emits, and draws no particle.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private bool emissionEnabled = true;
        private bool playing;

        /// <summary>The emission settings; like the engine's module, a copy still sets the system's own.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return playing; } }

        public void Play() { Play(true); }

        /// <summary>Plays this system, and the systems of its children with withChildren.</summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.playing = true;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        /// <summary>Stops this system, and the systems of its children with withChildren. No particle is alive here, so none stays behind.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
