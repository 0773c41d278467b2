/*
 * Makes an airborne enemy that steers toward injured units and graves, heals them and revives
 * graves through animation callbacks. Every _injuredUnitSearchInterval seconds, Update picks the
 * nearest injured non-friendly unit as the behaviour target override. It also writes grave
 * availability and a fly-to point into three behaviour state machine flags. Start caches those
 * flag handles, so Update's writes depend on Start having run. The callbacks then act on whatever
 * the behaviour has targeted: a healing ray at the current target, a healing wave at this
 * position, or revive rays at nearby graves.
 */
using UnityEngine;
public class UnitControllerEnemy12_Priest : UnitControllerAirborne {
    #region Fields

    #region Healing
    [SerializeField] private UnitHealingRay _healingRayPrefab;
    [SerializeField] private GameObject _healingWavePrefab;
    #endregion
    #region Revive
    [Header("Revive")]
    [SerializeField] private Enemy12ReviveRay _reviveRayPrefab;
    #endregion
    #region FlowHelpers
    [Header("Enemy12 Priest")]
    [SerializeField] private float _injuredUnitSearchInterval = 0.5f;
    [SerializeField] private float _graveSearchDistance = 2.0f;
    [SerializeField] private float _graveSearchPlayerMinDistance = 4.0f;
    [SerializeField] private float _graveFlyAboveDistance = 1.0f;
    [SerializeField] private float _graveSpawnRange = 2.0f;
    [SerializeField] private int _maxGraveSpawns = 2;

    /// <summary>
    /// Flag keys that Start resolves through GetFlag; the keys must match the flag names set up in
    /// the behaviour state machine.
    /// </summary>
    private const string k_keyGraveAvailable = "_graveAvailable";                   // float 0 or 1
    private const string k_keyGraveFlyPosX = "_graveFlyPosX";
    private const string k_keyGraveFlyPosY = "_graveFlyPosY";
    private BehaviourStateMachine.BehaviourFlag
        _flagGraveAvailble, _flagGraveFlyPosX, _flagGraveFlyPosY;
    private Transform _playerTransform;
    /// <summary>
    /// Starts at 0, so the first scan happens on the first Update after Time.time passes
    /// _injuredUnitSearchInterval.
    /// </summary>
    private float _lastCheckTimestamp;
    #endregion // FlowHelpers
    #endregion // Fields

    #region Unit
    #region Healing
    // AnimationCallback - used in animations
    private void OnAnimationCallbackHealTarget() {
        // Healing needs both a behaviour instance and a current target; without either the
        // callback does nothing.
        if (_behaviourInstance == null || _behaviourInstance.PlayerTargetUnit == null) {
            return;
        }
        UnitController healTarget = _behaviourInstance.PlayerTargetUnit;
        // The player can be the target, so the player is filtered out here and only other units
        // receive a healing ray.
        if (!(healTarget is PlayerController)) // do not heal player
        {
            Instantiate(_healingRayPrefab, transform.position, Quaternion.identity)
                .Init(UnitPawn, healTarget.UnitPawn, healTarget is PlayerController);
        }
    }
    // AnimationCallback - used in animations
    private void OnAnimationCallbackHealWave() {
        Instantiate(_healingWavePrefab, transform.position, Quaternion.identity);
    }
    #endregion // Healing
    #region Revive
    private void OnAnimationCallbackRevive() {
        UnitSpawnerGrave[] graves = UnitsHandler.Instance.ActiveSpawnerGraves;
        // Graves are taken in array order, not by distance, and the loop stops after
        // _maxGraveSpawns rays. With the defaults (2 rays, range 2.0) and three graves at 1.0, 1.8
        // and 1.5 in that order, only the first two get a ray.
        for (int i = 0, spawnsCount = 0; i < graves.Length && spawnsCount < _maxGraveSpawns; i++) {
            UnitSpawnerGrave grave = graves[i];
            if (Vector2.Distance(grave.transform.position, transform.position) < _graveSpawnRange) {
                Instantiate(_reviveRayPrefab, transform.position, Quaternion.identity)
                    .Init(UnitPawn, grave);
                spawnsCount++;
            }
        }
    }
    #endregion // Revive

    #region MonoBehaviour
    protected override void OnEnable() {
        base.OnEnable();
        // Caches the player's raycast target on each enable; Update measures the player distance
        // from it.
        _playerTransform = SceneController.Instance.Player.BehaviourRaycastTarget;
    }
    #endregion // MonoBehaviour

    #region FlowHelpers
    protected override void Update() {
        base.Update();

        if (_behaviourInstance == null) {
            return;
        }

        // Throttles the scans. With the default 0.5 s interval and a last check at 3.0 s, the next
        // scan runs on the first frame after 3.5 s.
        if (Time.time > _lastCheckTimestamp + _injuredUnitSearchInterval) {
            _lastCheckTimestamp = Time.time;

            UnitController[] units = UnitsHandler.Instance.ActiveUnits;
            // A unit qualifies when it is not this unit, is below max HP and is not friendly. If
            // none qualifies, nearestUnit stays null and null is assigned as the override.
            float nearestUnitDistance = float.PositiveInfinity;
            float currentDistance;
            UnitController nearestUnit = null;
            for (int i = 0; i < units.Length; i++) {
                UnitController u = units[i];
                if (u != this && u.HealthEntity.CurrentHP < u.HealthEntity.MaxHP && !u.IsFriendly) {
                    currentDistance = Vector2.Distance(transform.position, u.transform.position);
                    if (currentDistance < nearestUnitDistance) {
                        nearestUnitDistance = currentDistance;
                        nearestUnit = u;
                    }
                }
            }
            _behaviourInstance.PlayerTargetOverride = nearestUnit;

            // nearestUnitDistance is reused as the out distance to the nearest grave.
            UnitSpawnerGrave grave = UnitsHandler.Instance.FindNearestGrave(transform.position, out nearestUnitDistance);
            // A grave counts only when it is closer than _graveSearchDistance and the player is
            // at least _graveSearchPlayerMinDistance away from this unit.
            if (nearestUnitDistance < _graveSearchDistance &&
                Vector2.Distance(_behaviourRaycastTarget.position, _playerTransform.position) >= _graveSearchPlayerMinDistance)
            {
                _flagGraveAvailble.Value = 1.0f;
                _flagGraveFlyPosX.Value = grave.transform.position.x;
                // The fly point sits _graveFlyAboveDistance above the grave. A grave at (5, 2)
                // with the default 1.0 gives (5, 3).
                _flagGraveFlyPosY.Value = grave.transform.position.y + _graveFlyAboveDistance;
            } else {
                // Only availability is cleared; the X/Y flags keep their last values.
                _flagGraveAvailble.Value = 0.0f;
            }
        }
    }
    protected override void Start() {
        base.Start();
        _flagGraveAvailble = _behaviourInstance.GetFlag(k_keyGraveAvailable);
        _flagGraveFlyPosX = _behaviourInstance.GetFlag(k_keyGraveFlyPosX);
        _flagGraveFlyPosY = _behaviourInstance.GetFlag(k_keyGraveFlyPosY);
    }
    #endregion // FlowHelpers
    #endregion // Unit
}
