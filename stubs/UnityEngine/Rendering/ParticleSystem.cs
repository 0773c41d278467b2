// Stand-in for Unity's UnityEngine.ParticleSystem: play state and module settings kept as data (modules are structs that write through to their system, as the engine's do); no particles are simulated.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3,
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4,
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private ParticleSystemCurveMode _mode;
            [SerializeField] private float _constantMin;
            [SerializeField] private float _constantMax;
            [SerializeField] private float _curveMultiplier;

            public MinMaxCurve(float constant)
            {
                _mode = ParticleSystemCurveMode.Constant;
                _constantMin = 0f;
                _constantMax = constant;
                _curveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max)
            {
                _mode = ParticleSystemCurveMode.TwoConstants;
                _constantMin = min;
                _constantMax = max;
                _curveMultiplier = 1f;
            }

            public ParticleSystemCurveMode mode
            {
                get { return _mode; }
                set { _mode = value; }
            }

            public float constant
            {
                get { return _constantMax; }
                set { _constantMax = value; }
            }

            public float constantMin
            {
                get { return _constantMin; }
                set { _constantMin = value; }
            }

            public float constantMax
            {
                get { return _constantMax; }
                set { _constantMax = value; }
            }

            public float curveMultiplier
            {
                get { return _curveMultiplier; }
                set { _curveMultiplier = value; }
            }

            /// <summary>
            /// The constant in the constant modes, the curve multiplier in the curve modes.
            /// </summary>
            internal float Multiplier
            {
                get
                {
                    return _mode == ParticleSystemCurveMode.Constant || _mode == ParticleSystemCurveMode.TwoConstants ? _constantMax : _curveMultiplier;
                }
                set
                {
                    if (_mode == ParticleSystemCurveMode.Constant || _mode == ParticleSystemCurveMode.TwoConstants)
                    {
                        _constantMax = value;
                    }
                    else
                    {
                        _curveMultiplier = value;
                    }
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private ParticleSystemGradientMode _mode;
            [SerializeField] private Color _colorMin;
            [SerializeField] private Color _colorMax;

            public MinMaxGradient(Color color)
            {
                _mode = ParticleSystemGradientMode.Color;
                _colorMin = new Color(0f, 0f, 0f, 0f);
                _colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                _mode = ParticleSystemGradientMode.TwoColors;
                _colorMin = min;
                _colorMax = max;
            }

            public ParticleSystemGradientMode mode
            {
                get { return _mode; }
                set { _mode = value; }
            }

            public Color color
            {
                get { return _colorMax; }
                set { _colorMax = value; }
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

        // Play state belongs to this object only; a copy starts stopped.
        [NonSerialized] private bool _playing;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        public bool isPlaying => _playing;

        /// <summary>
        /// Playing with emission on.
        /// </summary>
        public bool isEmitting => _playing && _emissionEnabled;

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = true;
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        /// <summary>
        /// With no live particles to wait for, both behaviours stop at once.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = false;
            }
        }

        /// <summary>
        /// There are no particles to remove.
        /// </summary>
        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
        }

        /// <summary>
        /// Particles are not simulated, so emitting adds nothing that can be observed.
        /// </summary>
        public void Emit(int count)
        {
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            if (!withChildren)
            {
                return new[] { this };
            }
            ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
            return systems.Length > 0 ? systems : new[] { this };
        }
    }
}
