// Stand-in for Unity's ParticleSystem: holds its settings and the particles emitted into it; Simulate moves them along, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        internal readonly List<Particle> m_Particles = new List<Particle>();
        bool m_Playing, m_Paused;
        internal float m_StartSize = 1f, m_StartSpeed = 5f, m_StartLifetime = 5f, m_EmissionRate = 10f, m_PlaybackSpeed = 1f;
        internal Color m_StartColor = Color.white;
        internal int m_MaxParticles = 1000;
        internal ParticleSystemSimulationSpace m_SimulationSpace;
        internal ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        internal MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        internal MinMaxCurve m_ForceY, m_ForceZ, m_LimitSpeed = new MinMaxCurve(1f);
        internal MinMaxGradient m_StartColorGradient = new MinMaxGradient(Color.white);
        internal MinMaxCurve m_StartSizeCurve = new MinMaxCurve(1f), m_StartSpeedCurve = new MinMaxCurve(5f), m_StartLifetimeCurve = new MinMaxCurve(5f);
        internal float m_SimulationSpeed = 1f;

        [Obsolete] public float startSize { get { return m_StartSize; } set { m_StartSize = value; m_StartSizeCurve = new MinMaxCurve(value); } }
        [Obsolete] public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; m_StartSpeedCurve = new MinMaxCurve(value); } }
        [Obsolete] public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; m_StartLifetimeCurve = new MinMaxCurve(value); } }
        [Obsolete] public Color startColor { get { return m_StartColor; } set { m_StartColor = value; m_StartColorGradient = new MinMaxGradient(value); } }
        [Obsolete] public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; m_RateOverTime = new MinMaxCurve(value); } }
        [Obsolete] public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get { return new LimitVelocityOverLifetimeModule(this); } }

        public void Play() { Play(true); }
        /// <summary>
        /// withChildren is ignored: only this system changes state. Unity's Play and Stop also act
        /// on the particle systems in child objects when withChildren is true.
        /// </summary>
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_Playing = false;
            m_Paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_Particles.Clear();
        }

        /// <summary>Adds count particles with the system's start values at its position.</summary>
        public void Emit(int count)
        {
            // Every particle starts at one point moving straight along +Z, and it takes the
            // .constant value of each start curve. Unity instead gives each particle a direction
            // from its shape module (a cone by default) and picks random values when a curve or
            // gradient is set to random between two constants.
            Vector3 origin = transform != null && m_SimulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
            {
                Particle p = new Particle();
                p.position = origin;
                p.velocity = Vector3.forward * m_StartSpeedCurve.constant;
                p.startSize = m_StartSizeCurve.constant;
                p.startLifetime = m_StartLifetimeCurve.constant;
                p.remainingLifetime = p.startLifetime;
                p.startColor = m_StartColorGradient.color;
                m_Particles.Add(p);
            }
        }
        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
            {
                Particle p = new Particle();
                p.position = emitParams.m_PositionSet ? emitParams.position : (transform != null ? transform.position : Vector3.zero);
                p.velocity = emitParams.m_VelocitySet ? emitParams.velocity : Vector3.forward * m_StartSpeedCurve.constant;
                p.startSize = emitParams.m_SizeSet ? emitParams.startSize : m_StartSizeCurve.constant;
                p.startLifetime = emitParams.m_LifetimeSet ? emitParams.startLifetime : m_StartLifetimeCurve.constant;
                p.remainingLifetime = p.startLifetime;
                p.startColor = emitParams.m_ColorSet ? emitParams.startColor : (Color32)m_StartColorGradient.color;
                // When rotation and randomSeed were never set on the params, particles get 0 for
                // both. Unity uses the system's start rotation and a random seed in that case.
                p.rotation = emitParams.rotation;
                p.randomSeed = emitParams.randomSeed;
                m_Particles.Add(p);
            }
        }
        [Obsolete] public void Emit(Particle particle) { m_Particles.Add(particle); }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
            public float startSize { get; set; }
            public float size { get { return startSize; } set { startSize = value; } }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            [Obsolete] public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
            public Color32 startColor { get; set; }
            [Obsolete] public Color32 color { get { return startColor; } set { startColor = value; } }
            public uint randomSeed { get; set; }
        }

        public struct EmitParams
        {
            internal bool m_PositionSet, m_VelocitySet, m_SizeSet, m_LifetimeSet, m_ColorSet;
            Vector3 m_Position, m_Velocity;
            float m_Size, m_Lifetime;
            Color32 m_Color;
            public Vector3 position { get { return m_Position; } set { m_Position = value; m_PositionSet = true; } }
            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_VelocitySet = true; } }
            public float startSize { get { return m_Size; } set { m_Size = value; m_SizeSet = true; } }
            public float startLifetime { get { return m_Lifetime; } set { m_Lifetime = value; m_LifetimeSet = true; } }
            public Color32 startColor { get { return m_Color; } set { m_Color = value; m_ColorSet = true; } }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public MinMaxCurve(float constant) : this()
            {
                mode = ParticleSystemCurveMode.Constant;
                this.constant = constant; constantMin = constant; constantMax = constant; curveMultiplier = 1f;
            }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; this.color = color; colorMin = color; colorMax = color; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            public MinMaxCurve startSpeed { get { return m_PS.m_StartSpeedCurve; } set { m_PS.m_StartSpeedCurve = value; m_PS.m_StartSpeed = value.constant; } }
            public float simulationSpeed { get { return m_PS.m_SimulationSpeed; } set { m_PS.m_SimulationSpeed = value; } }
            public ParticleSystemScalingMode scalingMode { get { return m_PS.m_ScalingMode; } set { m_PS.m_ScalingMode = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
            public MinMaxCurve rateOverTime { get { return m_PS.m_RateOverTime; } set { m_PS.m_RateOverTime = value; m_PS.m_EmissionRate = value.constant; } }
        }

        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal ForceOverLifetimeModule(ParticleSystem ps) : this() { m_PS = ps; }
            public float yMultiplier { get { return m_PS.m_ForceY.curveMultiplier; } set { MinMaxCurve c = m_PS.m_ForceY; c.curveMultiplier = value; if (c.mode == ParticleSystemCurveMode.Constant) c.constant = value; m_PS.m_ForceY = c; } }
            public float zMultiplier { get { return m_PS.m_ForceZ.curveMultiplier; } set { MinMaxCurve c = m_PS.m_ForceZ; c.curveMultiplier = value; if (c.mode == ParticleSystemCurveMode.Constant) c.constant = value; m_PS.m_ForceZ = c; } }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal LimitVelocityOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public MinMaxCurve limit { get { return m_PS.m_LimitSpeed; } set { m_PS.m_LimitSpeed = value; } }
        }

        internal override Component CloneComponent()
        {
            ParticleSystem copy = (ParticleSystem)base.CloneComponent();
            typeof(ParticleSystem).GetField("m_Particles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, new List<Particle>());
            return copy;
        }
    }

    /// <summary>
    /// This class declares none of the members Unity's ParticleSystemRenderer adds on top of
    /// Renderer, such as renderMode or mesh.
    /// </summary>
    public class ParticleSystemRenderer : Renderer
    {
    }
}
