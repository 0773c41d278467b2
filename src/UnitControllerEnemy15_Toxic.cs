/*
 * Makes an enemy that retargets itself onto other units. Every _unitSearchInterval seconds, Update
 * picks the unit nearest to the player and stores it as the behaviour's target override. A unit
 * counts only when it is closer than the "searchRange" flag value. The player reference is fetched
 * lazily and cached. While the player is missing, the timestamp is not advanced, so the check is
 * retried on every frame.
 */
using UnityEngine;
public class UnitControllerEnemy15_Toxic : UnitController {
    #region Fields

    [Header("Enemy15 Toxic")]
    [SerializeField] private float _unitSearchInterval = 0.5f;
    private float _lastCheckTimestamp;
    private PlayerController _playerCached;
    private const string k_searchRange = "searchRange";
    private BehaviourStateMachine.BehaviourFlag _flagSearchRange;

    #region Helpers
    private PlayerController PlayerController {
        get {
            if (_playerCached == null) {
                _playerCached = SceneController.Instance.Player;
            }
            return _playerCached;
        }
    }
    #endregion // Helpers
    #endregion // Fields

    #region Unit
    protected override void Start() {
        base.Start();
        _flagSearchRange = _behaviourInstance.GetFlag(k_searchRange);
    }
    protected override void Update() {
        base.Update();

        if (_behaviourInstance == null) {
            return;
        }

        if (Time.time > _lastCheckTimestamp + _unitSearchInterval &&
            PlayerController != null)
        {
            _lastCheckTimestamp = Time.time;

            UnitController[] units = UnitsHandler.Instance.ActiveUnits;
            // Seeding the minimum with the range means only units strictly inside it count. With
            // range 3 and units 2.5 and 1.2 from the player, the 1.2 one wins; if none is inside,
            // the override becomes null.
            float minDistance = _flagSearchRange.Value;
            float currentDistance;
            UnitController nearestUnit = null;
            for (int i = 0; i < units.Length; i++) {
                UnitController u = units[i];
                if (u != this) {
                    // Distance is measured from the player, not from this unit.
                    currentDistance = Vector2.Distance(PlayerController.transform.position, u.transform.position);
                    if (currentDistance < minDistance) {
                        minDistance = currentDistance;
                        nearestUnit = u;
                    }
                }
            }
            _behaviourInstance.PlayerTargetOverride = nearestUnit;
        }
    }
    #endregion // Unit
}
