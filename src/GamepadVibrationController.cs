/*
 * Sums gamepad rumble from any number of running curve coroutines into one motor pair per frame.
 * Each CVibration coroutine adds its left and right curve values to _vibration every frame. Update
 * clamps each sum to 0..1, scales it by Strength, sends it to the current gamepad only when it has
 * changed, and then zeroes it for the next frame. Stopping the coroutines therefore lets the
 * motors fall to zero on the next Update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class GamepadVibrationController : Singleton<GamepadVibrationController>
{
    private float _pulseSpeed;
    private Vector2 _vibration = Vector2.zero;
    private Vector2 _vibrationPrevious = Vector2.zero;
    private PlayerInputFacade _inputFacade;

    /// <summary>
    /// Starts at 1 and is replaced in Start by the vibration strength from the options.
    /// </summary>
    public float Strength { get; set; } = 1;

    public void StopAllVibrations()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Does nothing when the current input platform is PC.
    /// </summary>
    public void RunVibration(GamepadVibrationSO.VibrationCurve vibration, bool useUnscaledTime)
    {
        if (InputPlatformSpecificController.Instance != null && InputPlatformSpecificController.Instance.CurrentPlatform == Constants.EPlatform.PC)
        {
            return;
        }

        StartCoroutine(CVibration(vibration, useUnscaledTime));
    }

    public void RunVibration(int index, bool useUnscaledTime) => RunVibration(AssetDatabaseSO.Instance.GamepadVibrations.GetVibration(index), useUnscaledTime);

    private IEnumerator CVibration(GamepadVibrationSO.VibrationCurve vibration, bool useUnscaledTime)
    {
        float startTime = useUnscaledTime ? Time.unscaledTime : Time.time;
        float endTime = startTime + vibration.Duration;

        while ((useUnscaledTime ? Time.unscaledTime : Time.time) < endTime)
        {
            float normTime = Mathf.InverseLerp(startTime, endTime, useUnscaledTime ? Time.unscaledTime : Time.time);

            float l = vibration.CurveL.Evaluate(normTime);
            // When Mirrored is set, the right motor copies the left curve.
            float r = vibration.Mirrored ? l : vibration.CurveR.Evaluate(normTime);

            if (vibration.Pulse)
            {
                // The sign of the sine flips between the motors: when sin > 0, the left factor is
                // 1 and the right is 0; when sin < 0, they swap; when sin = 0, both are 0.5.
                l = Mathf.Lerp(0, l, (System.Math.Sign(Mathf.Sin(Time.unscaledTime * _pulseSpeed)) * 0.5f) + 0.5f);
                r = Mathf.Lerp(0, r, (System.Math.Sign(Mathf.Sin(Time.unscaledTime * _pulseSpeed)) * -0.5f) + 0.5f);
            }

            _vibration.x += l;
            _vibration.y += r;

            yield return null;
        }
    }

    /// <summary>
    /// Locking controls stops every running vibration.
    /// </summary>
    private void OnInputControlsLocked(bool newState)
    {
        if (newState)
        {
            StopAllVibrations();
        }
    }

    private void Awake()
    {
        RegisterSingleton(this);

        _pulseSpeed = AssetDatabaseSO.Instance.GamepadVibrations.PulseSpeed;
    }

    private void Start()
    {
        _inputFacade = Singleton<PlayerInputFacade>.Instance;

        if (_inputFacade != null)
        {
            _inputFacade.OnControlsLockedChange += OnInputControlsLocked;
        }

        Strength = OptionsController.Instance.Options.VibrationStrength;
    }

    private void OnDestroy()
    {
        if (_inputFacade != null)
        {
            _inputFacade.OnControlsLockedChange -= OnInputControlsLocked;
        }
    }

    private void Update()
    {
        // Clamping comes before scaling, so two curves at 0.8 each sum to 1.6, clamp to 1, and
        // give 0.5 at Strength 0.5.
        _vibration.x = Mathf.Clamp01(_vibration.x) * Strength;
        _vibration.y = Mathf.Clamp01(_vibration.y) * Strength;

        if (Gamepad.current != null && _vibrationPrevious != _vibration)
        {
            Gamepad.current.SetMotorSpeeds(_vibration.x, _vibration.y);
        }

        _vibrationPrevious.x = _vibration.x;
        _vibrationPrevious.y = _vibration.y;

        // Each coroutine has to add its value again every frame, or the motor reads zero.
        _vibration.x = _vibration.y = 0;
    }
}
