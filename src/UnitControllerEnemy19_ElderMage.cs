/*
 * Makes an airborne mage that summons one clone of itself when enraged and kills that clone when
 * it dies. Enraging the original sets the "shouldCreateClone" behaviour flag. A summon animation
 * callback then instantiates the clone at _cloneSpawnPos, marks it as a clone, matches its facing,
 * places it in this unit's scene and clears the flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class UnitControllerEnemy19_ElderMage : UnitControllerAirborne {
    #region Fields

    [SerializeField] private UnitControllerEnemy19_ElderMage _clonePrefab;
    [SerializeField] private Transform _cloneSpawnPos;

    private UnitControllerEnemy19_ElderMage _cloneInstance;
    private const string k_shouldCreateClone = "shouldCreateClone";
    private bool _isClone;

    #region Helpers
    public void SetIsClone() {
        _isClone = true;
    }
    #endregion // Helpers
    #endregion // Fields


    #region Unit
    protected override void EnableEnraged() {
        base.EnableEnraged();
        // Clones never request a clone, which keeps summoning from repeating.
        if (!_isClone) {
            _behaviourInstance.SetFlag(k_shouldCreateClone, 1.0f);
        }
    }
    #endregion // Unit

    #region Animation Callbacks
    // AnimationCallback - used in animations
    private void OnAnimationCallbackSummonClone() {
        if (_behaviourInstance == null) {
            return;
        }
        // Only the last summoned clone is kept in _cloneInstance; a second summon would overwrite
        // the reference.
        _cloneInstance = Instantiate(
                _clonePrefab, _cloneSpawnPos.position, Quaternion.identity);
        _cloneInstance.SetIsClone();
        _cloneInstance.UnitPawn.SetFlipLeft(IsFlipX, true);
        // Places the clone in the same scene as this unit rather than the scene Instantiate used.
        SceneManager.MoveGameObjectToScene(_cloneInstance.gameObject, gameObject.scene);

        _behaviourInstance.SetFlag(k_shouldCreateClone, 0.0f);
    }
    #endregion // Animation Callbacks

    #region MonoBehaviour
    protected override void OnHealthEntityDeath(int deathAnimationIndex) {
        base.OnHealthEntityDeath(deathAnimationIndex);

        if (_cloneInstance != null && !_cloneInstance.IsDead) {
            // Deals 1000 damage to take down the linked clone; the reference is then dropped.
            _cloneInstance.HealthEntity.TakeDamage(1000.0f, null,
                    out _, 1,
                    false, false, false);
            _cloneInstance = null;
        }
    }
    #endregion // MonoBehaviour
}
