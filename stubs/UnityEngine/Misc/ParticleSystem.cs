// Stand-in for UnityEngine.ParticleSystem, its modules, MinMaxCurve, MinMaxGradient, ParticleSystemStopBehavior
// and ParticleSystemRenderer (Unity engine): nothing is drawn; the system keeps its settings and whether it
// plays (not until Play). The module structs write through to their system, as Unity's do.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed partial class ParticleSystem : Component
    {
        bool playing;
        Color startColor = Color.white;
        MinMaxCurve rateOverTime = new MinMaxCurve(10f);
        Vector3 shapeScale = Vector3.one;
        MinMaxCurve velocityX;

        public bool isPlaying { get { return playing; } }

        /// <summary>
        /// This is the same as isPlaying here; in Unity a system stopped with StopEmitting keeps
        /// playing, but not emitting, until its particles die.
        /// </summary>
        public bool isEmitting { get { return playing; } }

        /// <summary>
        /// This starts only this system; Unity's Play() also starts child systems by default.
        /// </summary>
        public void Play() { playing = true; }

        /// <summary>
        /// This stops only this system; Unity's Stop() also stops child systems by default.
        /// </summary>
        public void Stop() { playing = false; }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            playing = false;
            if (!withChildren) return;
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
            {
                child.playing = false;
            }
        }

        /// <summary>
        /// This emits nothing, while Unity spawns count particles at once.
        /// </summary>
        public void Emit(int count) { }

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public partial struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(system.startColor); }
                set { system.startColor = value.color; }
            }
        }

        public partial struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime
            {
                get { return system.rateOverTime; }
                set { system.rateOverTime = value; }
            }
        }

        public partial struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public Vector3 scale
            {
                get { return system.shapeScale; }
                set { system.shapeScale = value; }
            }
        }

        public partial struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve x
            {
                get { return system.velocityX; }
                set { system.velocityX = value; }
            }
        }

        public partial struct MinMaxCurve
        {
            float value;

            public MinMaxCurve(float constant) { value = constant; }

            public float constant { get { return value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public partial struct MinMaxGradient
        {
            Color value;

            public MinMaxGradient(Color color) { value = color; }

            public Color color { get { return value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public sealed partial class ParticleSystemRenderer : Renderer
    {
    }
}
