/*
 * Stores gamepad vibration presets, each a duration with left and right curves plus mirror and
 * pulse switches. One dedicated player-hurt preset and a shared pulse speed are exposed read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Global SO/Gamepad Vibrations", fileName = "GamepadVibration")]
public class GamepadVibrationSO : ScriptableObject
{
    [Serializable]
    public struct VibrationCurve
    {
        public float Duration;
        public AnimationCurve CurveL;
        public bool Mirrored;
        public AnimationCurve CurveR;
        public bool Pulse;
    }

    [SerializeField] private List<VibrationCurve> _vibrationsPredefined;
    [SerializeField] private VibrationCurve _playerHurt;
    [SerializeField] private float _pulseSpeed;

    public VibrationCurve PlayerHurt => _playerHurt;
    public float PulseSpeed => _pulseSpeed;

    public VibrationCurve GetVibration(int index)
    {
        // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list indexer.
        return _vibrationsPredefined[index];
    }
}
