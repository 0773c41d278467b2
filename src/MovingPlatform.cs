/*
 * Moves a platform body along a looped list of waypoints in one of four modes. FixedUpdate calls a
 * per-mode update, and each one calls UpdateMoveToWaypoint to advance one physics step at a
 * curve-shaped speed. On arrival the current and target waypoints advance, wrapping to 0.
 * Automatic runs with a pause at each waypoint, ManualWaypoint moves one leg per trigger,
 * ManualCycle runs back to waypoint 0 per trigger, and AutomaticToggle runs while toggled on. A
 * global save flag restores position or toggle state on enable.
 */
using ClockStone;
using SaveSystem;
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    public enum EMovingType
    {
        Automatic,
        ManualWaypoint,
        ManualCycle,
        AutomaticToggle
    }

    [SerializeField]
    private EMovingType _movingType;

    [SerializeField]
    private Rigidbody2D _rb;

    [SerializeField]
    private TriggerReceiver _triggerReceiver;

    [SerializeField]
    private Transform[] _waypoints;

    /// <summary>
    /// Pause in seconds after reaching a waypoint. Automatic, ManualCycle and AutomaticToggle use
    /// it, and ManualWaypoint does not.
    /// </summary>
    [SerializeField]
    private float _waitAtWaypointDuration = 1.0f;

    [SerializeField]
    private float _maxSpeed = 2.0f;

    /// <summary>
    /// Both curves map a distance in world units to a speed factor, as used in
    /// UpdateMoveToWaypoint.
    /// </summary>
    [SerializeField]
    private AnimationCurve _accelerationCurve;

    [SerializeField]
    private AnimationCurve _deccelerationCurve;

    [Header("SaveData")]
    [SerializeField]
    private string _globalFlagUsed;

    [Header("Ledge Check")]
    [SerializeField]
    private TilePlayerInteraction[] _ledgesToCheck;

    [Header("Sounds")]
    [SerializeField]
    private string _soundStart;

    [SerializeField]
    private string _soundLoop;

    [SerializeField]
    private string _soundEnd;

    [SerializeField]
    private string _soundCombined;

    [SerializeField]
    private string _soundDistant;

    [SerializeField]
    private AnimationCurve _soundLoopSpeedToPitch;

    [SerializeField]
    private AnimationCurve _soundLoopSpeedToVolume;

    /// <summary>
    /// A single-slot buffer for OverlapPoint, enough to tell whether anything overlaps.
    /// </summary>
    private Collider2D[] _collider2DCache = new Collider2D[1];

    private int _currentWaypoint;
    /// <summary>
    /// _currentWaypoint is the waypoint last reached and _targetWaypoint is the next one, wrapping
    /// to 0 past the end. _posStart and _posEnd cache their positions.
    /// </summary>
    private int _targetWaypoint;
    private Vector2 _posStart;
    private Vector2 _posEnd;
    private bool _isMoving;
    /// <summary>
    /// Fixed time of the last arrival, which the waiting modes compare with
    /// _waitAtWaypointDuration.
    /// </summary>
    private float _waypointReachedTimestamp;

    /// <summary>
    /// A trigger sets this to start manual and toggle movement. _automaticToggleEnabled flips on
    /// every trigger.
    /// </summary>
    private bool _manualActivated;
    private bool _automaticToggleEnabled;

    private AudioObject _loopSound;
    private AudioItem _loopAudioItem;
    private float _loopSoundOriginalVolume;

    public Transform PlatformTransform => _rb.transform;
    public Transform[] Waypoints => _waypoints;
    public string FlagUsed => _globalFlagUsed;

    /// <summary>
    /// After the flag is deleted, the next OnEnable starts as if nothing was saved: waypoint 0 and
    /// toggle off.
    /// </summary>
    public void ResetSave()
    {
        if (!string.IsNullOrEmpty(_globalFlagUsed))
        {
            SaveSystem.SavesHandler.ActiveSave.GlobalFlags.DeleteFlag(_globalFlagUsed);
        }
    }

    /// <summary>
    /// Advances the body one fixed step toward _posEnd and returns true on the step where it
    /// arrives.
    /// </summary>
    private bool UpdateMoveToWaypoint()
    {
        // update move position
        var currentPos = _rb.position;
        var distFromStart = Vector2.Distance(currentPos, _posStart);
        var distToEnd = Vector2.Distance(currentPos, _posEnd);

        var speed = _maxSpeed;
        // The lower of the two factors applies, so the platform speeds up leaving the start and
        // slows approaching the end. E.g. max speed 2, acceleration 0.3 at 0.1 from the start and
        // deceleration 1 at 3 from the end give 0.6 units per second.
        speed *= Mathf.Min(_accelerationCurve.Evaluate(distFromStart), _deccelerationCurve.Evaluate(distToEnd));
        
        // make move
        var newPos = Vector2.MoveTowards(currentPos, _posEnd, speed * Time.fixedDeltaTime);
        var posDelta = newPos - currentPos;

        // apply velocity
        _rb.velocity = posDelta / Time.fixedDeltaTime;

        _rb.MovePosition(newPos);

        for (int i = 0; i < _ledgesToCheck.Length; i++)
        {
            // A ledge is active only when no level collider overlaps its target point.
            var occupied = Physics2D.OverlapPoint(_ledgesToCheck[i].TargetTransform.position, Constants.Physics.LevelCollisionsContactFilter, _collider2DCache);
            _ledgesToCheck[i].gameObject.SetActive(occupied == 0);
        }

        // A distance under 0.01 counts as arrival. With 3 waypoints, reaching index 2 makes
        // current 2 and target 0, and the body snaps exactly onto the reached waypoint with zero
        // velocity.
        if (Vector2.Distance(newPos, _posEnd) < 0.01f)
        {
            _currentWaypoint = _targetWaypoint;
            _targetWaypoint++;

            if (_targetWaypoint >= _waypoints.Length)
            {
                _targetWaypoint = 0;
            }

            _posStart = _waypoints[_currentWaypoint].position;
            _posEnd = _waypoints[_targetWaypoint].position;
            _rb.MovePosition(_posStart);
            _rb.velocity = Vector2.zero;

            return true;
        }

        return false;
    }

    private void UpdateMovingAutomatic()
    {
        // Waits out the pause after each arrival, then moves on without needing a trigger.
        if (Time.fixedTime < _waypointReachedTimestamp + _waitAtWaypointDuration)
            return;

        if (!_isMoving)
        {
            _isMoving = true;
            PlatformSoundStartedMoving();
        }

        if (UpdateMoveToWaypoint())
        {
            _waypointReachedTimestamp = Time.fixedTime;
            _isMoving = false;
            PlatformSoundStopped();
        }
        else
        {
            PlatformSoundMoving();
        }
    }

    private void UpdateMovingManualWaypoint()
    {
        // Moves one leg per trigger, then re-enables the receiver that OnTriggerSimple disabled.
        if (!_manualActivated)
            return;

        if (!_isMoving)
        {
            _isMoving = true;
            PlatformSoundStartedMoving();
        }

        if (UpdateMoveToWaypoint())
        {
            _manualActivated = false;
            _triggerReceiver.SetAcceptingTriggers(true);
            _isMoving = false;
            PlatformSoundStopped();
        }
        else
        {
            PlatformSoundMoving();
        }
    }

    private void UpdateMovingManualCycle()
    {
        // Pauses at each waypoint but keeps going until it is back at waypoint 0. The start sound
        // plays only when leaving 0, and the run ends, accepting triggers again, only on arrival
        // at 0.
        if (!_manualActivated || Time.fixedTime < _waypointReachedTimestamp + _waitAtWaypointDuration)
            return;

        if (!_isMoving)
        {
            _isMoving = true;
            if (_currentWaypoint == 0)
                PlatformSoundStartedMoving();
        }

        if (UpdateMoveToWaypoint())
        {
            _waypointReachedTimestamp = Time.fixedTime;
            _isMoving = false;
            if (_currentWaypoint == 0)
            {
                _manualActivated = false;
                _triggerReceiver.SetAcceptingTriggers(true);
                PlatformSoundStopped();
            }
        }
        else
        {
            PlatformSoundMoving();
        }
    }

    private void UpdateMovingAutomaticToggle()
    {
        // While toggled on, the platform keeps looping with pauses. Once toggled off, it stops at
        // the next waypoint it reaches.
        if (!_manualActivated)
            return;

        if (Time.fixedTime < _waypointReachedTimestamp + _waitAtWaypointDuration)
            return;

        if (!_isMoving)
        {
            _isMoving = true;
            PlatformSoundStartedMoving();
        }

        if (UpdateMoveToWaypoint())
        {
            _waypointReachedTimestamp = Time.fixedTime;
            // The loop sound stops only after _manualActivated is cleared, so it keeps playing
            // through the stops made while the toggle is on.
            if (!_automaticToggleEnabled)
            {
                _manualActivated = false;
            }

            _isMoving = false;
            PlatformSoundStopped();
        }
        else
        {
            PlatformSoundMoving();
        }
    }

    /// <summary>
    /// Returns null when no flag name is set, and otherwise the value the save holds for that flag.
    /// </summary>
    private int? GetSavedWaypoint()
    {
        if (string.IsNullOrEmpty(_globalFlagUsed))
            return null;

        return SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<int>(_globalFlagUsed);
    }

    private void SetSavedWaypoint(int waypoint)
    {
        if (!string.IsNullOrEmpty(_globalFlagUsed))
        {
            SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag(_globalFlagUsed, waypoint);
        }
    }

    /// <summary>
    /// Starts the loop sound only if none is playing: Automatic uses the loop clip and the other
    /// modes use the combined clip.
    /// </summary>
    private void PlatformSoundStartedMoving()
    {
        switch (_movingType)
        {
            case EMovingType.Automatic when _loopSound == null:
            {
                _loopSound = AudioController.Play(_soundLoop, _rb.transform);
                _loopSoundOriginalVolume = AudioController.GetAudioItem(_soundLoop).Volume;
                break;
            }
            case EMovingType.ManualCycle or EMovingType.ManualWaypoint or EMovingType.AutomaticToggle when _loopSound == null:
            {
                _loopSound = AudioController.Play(_soundCombined, _rb.transform);
                _loopSoundOriginalVolume = AudioController.GetAudioItem(_soundCombined).Volume;
                break;
            }
        }
    }

    private void PlatformSoundMoving()
    {
        if (_loopSound != null)
        {
            // Pitch follows the body's speed through the curve.
            _loopSound.pitch = _soundLoopSpeedToPitch.Evaluate(_rb.velocity.magnitude);
        }
    }

    private void PlatformSoundStopped()
    {
        // Only the manual and toggle modes stop the loop, and only once their run has ended. The
        // end clip then plays at the loop's last pitch. Automatic keeps its loop playing through
        // pauses.
        switch (_movingType)
        {
            case EMovingType.ManualCycle or EMovingType.ManualWaypoint or EMovingType.AutomaticToggle when !_manualActivated:
            {
                var prevPitch = _loopSound.pitch;
                _loopSound.Stop();
                _loopSound = null;

                var soundObj = AudioController.Play(_soundEnd, _rb.transform);
                soundObj.pitch = prevPitch;
                break;
            }
        }
    }

    /// <summary>
    /// The save is written when the trigger arrives, using the state the platform is heading to.
    /// ManualWaypoint saves the target waypoint. AutomaticToggle saves 1 when turning on and 0 when
    /// turning off, because _automaticToggleEnabled is read before it flips.
    /// </summary>
    private void OnTriggerSimple()
    {
        if (!string.IsNullOrEmpty(_globalFlagUsed))
        {
            if (_movingType == EMovingType.ManualWaypoint)
            {
                SetSavedWaypoint(_targetWaypoint);
            }
            else if (_movingType == EMovingType.AutomaticToggle)
            {
                SetSavedWaypoint(_automaticToggleEnabled ? 0 : 1);
            }
        }

        _manualActivated = true;
        _automaticToggleEnabled = !_automaticToggleEnabled;

        // The manual modes refuse triggers until their run ends. AutomaticToggle keeps accepting
        // them so it can be switched off.
        if (_movingType == EMovingType.ManualCycle || _movingType == EMovingType.ManualWaypoint)
        {
            _triggerReceiver.SetAcceptingTriggers(false);
        }

        AudioController.Play(_soundDistant, _rb.transform);
    }

    private void OnEnable()
    {
        var currentSavedWp = GetSavedWaypoint();

        if (_movingType == EMovingType.ManualWaypoint)
        {
            // Only ManualWaypoint restores a saved waypoint. The other modes start from whatever
            // _currentWaypoint already holds.
            _currentWaypoint = currentSavedWp ?? 0;
        }

        // E.g. with 2 waypoints and a saved waypoint of 1, current is 1 and the target wraps to 0.
        _targetWaypoint = _currentWaypoint + 1;
        if (_targetWaypoint >= _waypoints.Length)
            _targetWaypoint = 0;

        if (_movingType == EMovingType.AutomaticToggle)
        {
            var waypoint = currentSavedWp ?? 0;
            // A saved non-zero value resumes the toggle as switched on and moving.
            _manualActivated = _automaticToggleEnabled = waypoint != 0;
        }

        _posStart = _waypoints[_currentWaypoint].position;
        _posEnd = _waypoints[_targetWaypoint].position;
        // Setting the position directly snaps the body onto the start waypoint.
        _rb.position = _posStart;

        if (_triggerReceiver != null)
        {
            _triggerReceiver.OnReceivedTriggerSimple += OnTriggerSimple;
        }
    }

    private void OnDisable()
    {
        if (_triggerReceiver != null)
        {
            _triggerReceiver.OnReceivedTriggerSimple -= OnTriggerSimple;
        }

        if (_loopSound != null)
        {
            _loopSound.Stop();
        }
    }

    private void FixedUpdate()
    {
        // Clears leftover velocity while idle, so a platform that is not moving reports zero
        // velocity.
        if (!_isMoving && _rb.velocity != Vector2.zero)
        {
            _rb.velocity = Vector2.zero;
        }

        switch (_movingType)
        {
            case EMovingType.Automatic:
            {
                UpdateMovingAutomatic();
                break;
            }
            case EMovingType.ManualWaypoint:
            {
                UpdateMovingManualWaypoint();
                break;
            }
            case EMovingType.ManualCycle:
            {
                UpdateMovingManualCycle();
                break;
            }
            case EMovingType.AutomaticToggle:
            {
                UpdateMovingAutomaticToggle();
                break;
            }
        }
    }
}
