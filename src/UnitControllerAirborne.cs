/*
 * Keeps an airborne unit's behaviour graph informed about how far the unit has drifted from where
 * it started. Start records the spawn point into two flags. Once per second of game time, Update
 * compares the current offset on each axis with _flyBounds and sets the too-far flag to 1 or 0. In
 * the same pass it turns the pawn's collision off while the flying-back flag is non-zero. Once per
 * second of fixed time, and only while the check-blocked flag is set, FixedUpdate probes level
 * collision around the raycast target and forces the too-far flag to 1 on any hit.
 */
using UnityEngine;

public class UnitControllerAirborne : UnitController {
    [Header("Airborne")]
    [SerializeField] private Vector2 _flyBounds;

    private const string key_spawnPosX = "_spawnPosX";
    private const string key_spawnPosY = "_spawnPosY";
    private const string key_spawnTooFar = "_spawnTooFar";
    private const string key_shouldCheckBlocked = "_shouldCheckBlocked";
    private const string key_isFlyingBack = "_isFlyingBack";

    /// <summary>
    /// Seconds between checks, shared by the Update distance test and the FixedUpdate overlap
    /// probe.
    /// </summary>
    private const float _spawnCheckInterval = 1f;
    
    private UnitPawnAirborne _unitPawnAirborne;
    
    private BehaviourStateMachine.BehaviourFlag _flagSpawnPosX;
    private BehaviourStateMachine.BehaviourFlag _flagSpawnPosY;
    private BehaviourStateMachine.BehaviourFlag _flagSpawnTooFar;
    private BehaviourStateMachine.BehaviourFlag _flagShouldCheckBlocked;
    private BehaviourStateMachine.BehaviourFlag _flagIsFlyingBack;
    
    private Vector2 _spawnPos;
    private float _nextCheckTime;
    /// <summary>
    /// Kept apart from _nextCheckTime because Time.fixedTime and Time.time advance on different
    /// steps.
    /// </summary>
    private float _nextCheckTimeFixed;

    protected override void Awake() {
        base.Awake();
        // The cast gives null when the pawn is not a UnitPawnAirborne, so Update checks for null
        // before it toggles collision.
        _unitPawnAirborne = _unitPawn as UnitPawnAirborne;
    }

    protected override void Start() {
        base.Start();
        _flagSpawnPosX = _behaviourInstance.GetFlag(key_spawnPosX);
        _flagSpawnPosY = _behaviourInstance.GetFlag(key_spawnPosY);
        _flagSpawnTooFar = _behaviourInstance.GetFlag(key_spawnTooFar);
        _flagShouldCheckBlocked = _behaviourInstance.GetFlag(key_shouldCheckBlocked);
        _flagIsFlyingBack = _behaviourInstance.GetFlag(key_isFlyingBack);

        // The spawn anchor is captured once here, so later movement never shifts the box the unit
        // is measured against.
        _spawnPos = transform.position;
        _flagSpawnPosX.Value = _spawnPos.x;
        _flagSpawnPosY.Value = _spawnPos.y;
    }

    protected override void Update() {
        base.Update();

        if (_isDead) {
            return;
        }

        if (_nextCheckTime < Time.time) {
            _nextCheckTime = Time.time + _spawnCheckInterval;

            // Each axis is tested on its own, so the allowed area is a box, not a circle. With
            // spawn (0,0), bounds (4,2) and position (3,2.5), x passes (3 ≤ 4) but y fails (2.5 >
            // 2), so the unit is out of bounds.
            bool outOfBounds = Mathf.Abs(_spawnPos.x - transform.position.x) > _flyBounds.x || Mathf.Abs(_spawnPos.y - transform.position.y) > _flyBounds.y;
            _flagSpawnTooFar.Value = outOfBounds ? 1f : 0f;

            if (_flagIsFlyingBack != null && _unitPawnAirborne != null) {
                // Collision stays on only while the flying-back flag is exactly 0, which lets the
                // unit pass through geometry on its way home.
                _unitPawnAirborne.SetCollisionEnabled(_flagIsFlyingBack.Value == 0f);
            }
        }
    }

    private void FixedUpdate() {
        if (_isDead) {
            return;
        }

        if (_nextCheckTimeFixed < Time.fixedTime) {
            _nextCheckTimeFixed = Time.fixedTime + _spawnCheckInterval;

            if (_flagShouldCheckBlocked.Value != 0f) {
                // Radius works out to 0.16, cast upward over only 0.01 units, so this is close to
                // an overlap test at the target point.
                const float radius = 0.01f + 0.15f;
                const float minDepth = 0.01f;
                int hits = Physics2D.CircleCast(_behaviourRaycastTarget.position, radius, Vector2.up, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, minDepth);
                if (hits > 0) {
                    Debug.Log($"{gameObject.name} found to be <color=red>inside</color> collision");
                    // This only raises the flag. The next Update check rewrites it from the bounds
                    // test alone.
                    _flagSpawnTooFar.Value = 1f;
                }
            }
        }
    }

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.red;
        // Outside play mode the box is centred on the current position because _spawnPos is not
        // recorded yet. The size is doubled because _flyBounds holds half-extents.
        Gizmos.DrawWireCube(Application.isPlaying ? _spawnPos : (Vector2)transform.position, _flyBounds * 2f);
    }
}
