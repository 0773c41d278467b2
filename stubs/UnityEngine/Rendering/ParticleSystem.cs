// Stand-in for Unity's UnityEngine.ParticleSystem: module settings kept as data (modules are structs that write through to their system, as the engine's do); no particles are simulated.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float _constant;

            public MinMaxCurve(float constant)
            {
                _constant = constant;
            }

            /// <summary>
            /// The constant (a curve made here is always a constant one).
            /// </summary>
            internal float Multiplier
            {
                get { return _constant; }
                set { _constant = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color _colorMin;
            [SerializeField] private Color _colorMax;

            public MinMaxGradient(Color color)
            {
                _colorMin = new Color(0f, 0f, 0f, 0f);
                _colorMax = color;
            }

            public Color colorMin
            {
                get { return _colorMin; }
                set { _colorMin = value; }
            }

            public Color colorMax
            {
                get { return _colorMax; }
                set { _colorMax = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }

            public float rateOverTimeMultiplier
            {
                get { return _system._rateOverTime.Multiplier; }
                set { _system._rateOverTime.Multiplier = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public Vector3 position
            {
                get { return _system._shapePosition; }
                set { _system._shapePosition = value; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal VelocityOverLifetimeModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxCurve orbitalOffsetX
            {
                get { return _system._orbitalOffsetX; }
                set { _system._orbitalOffsetX = value; }
            }

            public MinMaxCurve orbitalOffsetY
            {
                get { return _system._orbitalOffsetY; }
                set { _system._orbitalOffsetY = value; }
            }
        }

        [SerializeField] private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        [SerializeField] private bool _emissionEnabled = true;
        [SerializeField] private MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
        [SerializeField] private Vector3 _shapePosition;
        [SerializeField] private MinMaxCurve _orbitalOffsetX = new MinMaxCurve(0f);
        [SerializeField] private MinMaxCurve _orbitalOffsetY = new MinMaxCurve(0f);

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
    }
}
