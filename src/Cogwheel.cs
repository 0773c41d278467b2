/*
 * Turns a Rigidbody2D at a constant speed scaled by SpeedMultiplier, with a looping sound whose
 * pitch and volume follow that multiplier. CogwheelGroup sets the multiplier.
 */
using UnityEngine;

public class Cogwheel : MonoBehaviour
{
    public float SpeedMultiplier {get; set;} = 1f;
    /// <summary>
    /// Wraps the body rotation into [0, 360), so -30 becomes 330.
    /// </summary>
    public float AngleClamped { get => Mathf.Repeat(_rigidBody2D.rotation, 360f); }
    
    [SerializeField] private Rigidbody2D _rigidBody2D;
    [SerializeField] private float _rotationSpeed;
    [SerializeField] private string _loopSoundId = "Cogwheel_Loop";

    private ClockStone.AudioObject _loopSound;
    private float _loopSoundInitialVolume;
    
    public void Rotate(float deltaAngle)
    {
        _rigidBody2D.MoveRotation(_rigidBody2D.rotation + deltaAngle);
    }

    void OnEnable()
    {
        if (_loopSound != null)
        {
            _loopSound.Stop();
        }
        // The loop restarts on each enable, and its starting volume becomes the ceiling for the
        // fades in FixedUpdate.
        _loopSound = AudioController.Play(_loopSoundId, transform);
        _loopSoundInitialVolume = _loopSound.volume;
    }

    void OnDisable()
    {
        if (_loopSound != null)
        {
            _loopSound.Stop();
            _loopSound = null;
        }
    }

    void FixedUpdate()
    {
        var angle = _rigidBody2D.rotation;
        // For example, a speed of 90, multiplier 1 and a 0.02 s step add 1.8 degrees.
        angle += _rotationSpeed * SpeedMultiplier * Time.fixedDeltaTime;
        angle = Mathf.Repeat(angle, 360f);
        
        _rigidBody2D.angularVelocity = _rotationSpeed * SpeedMultiplier;
        _rigidBody2D.MoveRotation(angle);
        
        if (_loopSound != null)
        {
            _loopSound.pitch = Mathf.Clamp(Mathf.Abs(SpeedMultiplier), 0.2f, 1.2f);
            // Volume rises from zero to full as |multiplier| goes from 0 to 0.2. Pitch stays
            // between 0.2 and 1.2.
            _loopSound.volume = Mathf.Lerp(0f, _loopSoundInitialVolume, Mathf.InverseLerp(0f, 0.2f, Mathf.Abs(SpeedMultiplier)));
        }
    }
}
