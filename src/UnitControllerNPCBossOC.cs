/*
 * Makes an NPC that, on an animation callback, is replaced by a Boss2 instance given an overridden
 * unit ID and custom spawner settings.
 */
using UnityEngine;
public class UnitControllerNPCBossOC : UnitController {
    #region Fields

    [Header("NPC Boss OC")]
    [SerializeField] private UnitControllerBoss2 _bossPrefab;
    [SerializeField] private string _unitIDoverride;
    [SerializeField] private UnitPawnSpawnerSettings _customSettings;
    #endregion // Fields

    #region Animation Callbacks
    // AnimationCallback - used in animations
    private void OnAnimationCallbackTransformed() {
        // The boss is parented to this unit's great-grandparent, which requires at least three
        // ancestor levels above this transform.
        UnitControllerBoss2 boss = Instantiate(_bossPrefab, transform.position, Quaternion.identity, transform.parent.parent.parent);
        boss.UnitID = _unitIDoverride;
        boss.SetSpawnerSettings(_customSettings);
        // Kills this unit through its health entity before destroying its GameObject, so the
        // health entity's death handling runs first.
        _healthEntity.Die();
        Destroy(gameObject);
    }
    #endregion // Animation Callbacks
}
