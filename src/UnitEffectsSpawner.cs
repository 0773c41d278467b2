/*
 * Spawns visual effect prefabs for the unit on the same GameObject. Most overloads place the
 * effect at the unit's position, or another chosen point, pushed toward the camera by a z offset.
 * When the unit is flipped they mirror the effect by negating its x scale. Ground variants first
 * cast a short ray down against level collisions and use the hit point. Local variants parent the
 * effect to this transform. Anticipation effects come from prefabs cached in Awake and sit under
 * _anticipParent.
 */
using System;
using UnityEngine;
public class UnitEffectsSpawner : MonoBehaviour {
    #region Fields

    [SerializeField] private Transform _anticipParent;
    private UnitController _unitController;
    private Transform _anticipRedFxPrefab, _anticipBlueFxPrefab;
    /// <summary>
    /// Default z offset for effects. A unit at (3, 1, 0) spawns an effect at (3, 1, -0.1).
    /// </summary>
    private float _offsetZ = -0.1f;
    /// <summary>
    /// _offsetZvec3 is a shared scratch vector whose z is rewritten before each use. _offsetAnticip
    /// is the fixed local position for anticipation effects.
    /// </summary>
    private Vector3 _offsetZvec3 = Vector3.zero,
        _offsetAnticip = new Vector3(0, 0, -0.2f);
    #endregion // Fields

    #region Unit
    [Serializable]
    public enum EColor { Red, Blue }
    public void SpawnAnticipationFX(EColor color) {
        // Red picks the red prefab; any other value picks the blue one. Both are null until Awake
        // has run.
        Transform fx = Instantiate(color == EColor.Red ? _anticipRedFxPrefab : _anticipBlueFxPrefab, _anticipParent);
        fx.localPosition = _offsetAnticip;
    }
    #endregion // Unit

    #region Utility
    public Transform SpawnEffectOnGround(Transform prefab) {
        // Casts 0.32 units straight down, with results written into a shared hit pool; entry 0 of
        // that pool supplies the ground point.
        int hitCount = Physics2D.Raycast(transform.position, Vector2.down,
                Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 0.32f);
        if (hitCount > 0) {
            Vector3 pos = Constants.Physics.RaycastHit2DPool[0].point;
            // The hit point's z is replaced by the unit's z before the offset is added. A hit at
            // (3, 0.8) for a unit at z 0 gives (3, 0.8, -0.1).
            pos.z = transform.position.z;
            _offsetZvec3.z = _offsetZ;
            Transform t = Instantiate(prefab, pos + _offsetZvec3, Quaternion.identity);
            // Mirrors the effect when the unit is flipped: a scale of (1, 1, 1) becomes (-1, 1,
            // 1).
            if (_unitController.IsFlipX) {
                Vector3 scale = t.localScale;
                scale.x *= -1;
                t.localScale = scale;
            }
            return t;
        }
        // No ground within 0.32 units means nothing is spawned and null is returned.
        return null;
    }
    public Transform SpawnEffectOnGroundAlways(Transform prefab) {
        int hitCount = Physics2D.Raycast(transform.position, Vector2.down,
                Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 0.32f);
        if (hitCount > 0) {
            Vector3 pos = Constants.Physics.RaycastHit2DPool[0].point;
            pos.z = transform.position.z;
            _offsetZvec3.z = _offsetZ;
            Transform t = Instantiate(prefab, pos + _offsetZvec3, Quaternion.identity);
            if (_unitController.IsFlipX) {
                Vector3 scale = t.localScale;
                scale.x *= -1;
                t.localScale = scale;
            }
            return t;
        }
        else {
            // Same as SpawnEffectOnGround except that a miss falls back to spawning at the unit's
            // own position.
            return SpawnEffect(prefab);
        }
    }
    /// <summary>
    /// A one-argument call binds here rather than to the overload with optional parameters, so the
    /// default offset and flipping apply.
    /// </summary>
    public Transform SpawnEffect(Transform prefab) {
        _offsetZvec3.z = _offsetZ;
        Transform t = Instantiate(prefab, transform.position + _offsetZvec3, Quaternion.identity);
        if (_unitController.IsFlipX) {
            Vector3 scale = t.localScale;
            scale.x *= -1;
            t.localScale = scale;
        }
        return t;
    }
    public Transform SpawnEffect(Transform prefab,
        bool fromBehaviourRaycastPosition = false, bool ignoreFlip = false,
        float offsetZ = float.MaxValue)
    {
        // float.MaxValue is the sentinel for "use _offsetZ"; any other value, including 0, is used
        // as given.
        _offsetZvec3.z = offsetZ == float.MaxValue ? _offsetZ : offsetZ;
        Transform t = Instantiate(prefab,
            (fromBehaviourRaycastPosition ? _unitController.BehaviourRaycastTarget.position : transform.position)
                + _offsetZvec3,
            Quaternion.identity);
        if (!ignoreFlip && _unitController.IsFlipX) {
            Vector3 scale = t.localScale;
            scale.x *= -1;
            t.localScale = scale;
        }
        return t;
    }
    public Transform SpawnEffect(Transform prefab,
        Transform customPosition, Quaternion rotation,
        bool ignoreFlip = false,
        float offsetZ = float.MaxValue)
    {
        _offsetZvec3.z = offsetZ == float.MaxValue ? _offsetZ : offsetZ;
        // Position comes from customPosition and rotation is used as given, so a rotated effect is
        // also mirrored when the unit is flipped.
        Transform t = Instantiate(prefab, customPosition.position + _offsetZvec3, rotation);
        if (!ignoreFlip && _unitController.IsFlipX) {
            Vector3 scale = t.localScale;
            scale.x *= -1;
            t.localScale = scale;
        }
        return t;
    }
    public Transform SpawnEffectLocal(Transform prefab) {
        _offsetZvec3.z = _offsetZ;
        // Parented to this transform, so the effect follows the unit; the position passed is still
        // in world space.
        Transform t = Instantiate(prefab, transform.position + _offsetZvec3, Quaternion.identity, transform);
        if (_unitController.IsFlipX) {
            Vector3 scale = t.localScale;
            scale.x *= -1;
            t.localScale = scale;
        }
        return t;
    }
    public Transform SpawnEffectLocal(Transform prefab,
        bool fromBehaviourRaycastPosition = false, float offsetZ = float.MaxValue)
    {
        // Unlike the non-local overloads, the local variants have no ignoreFlip and always mirror
        // a flipped unit.
        _offsetZvec3.z = offsetZ == float.MaxValue ? _offsetZ : offsetZ;
        Transform t = Instantiate(prefab,
            (fromBehaviourRaycastPosition ? _unitController.BehaviourRaycastTarget.position : transform.position)
                + _offsetZvec3,
            Quaternion.identity, transform);
        if (_unitController.IsFlipX) {
            Vector3 scale = t.localScale;
            scale.x *= -1;
            t.localScale = scale;
        }
        return t;
    }
    public Transform SpawnEffectLocal(Transform prefab,
        Transform customPosition, Quaternion rotation,
        float offsetZ = float.MaxValue)
    {
        _offsetZvec3.z = offsetZ == float.MaxValue ? _offsetZ : offsetZ;
        Transform t = Instantiate(prefab, customPosition.position + _offsetZvec3, rotation, transform);
        if (_unitController.IsFlipX) {
            Vector3 scale = t.localScale;
            scale.x *= -1;
            t.localScale = scale;
        }
        return t;
    }
    #endregion // Utility

    #region MonoBehaviour
    private void Awake() {
        // Requires a UnitController on the same GameObject; every spawn method reads its flip
        // state.
        _unitController = GetComponent<UnitController>();
        _anticipRedFxPrefab = AssetDatabaseSO.Instance.AnticipRedFxPrefab;
        _anticipBlueFxPrefab = AssetDatabaseSO.Instance.AnticipBlueFxPrefab;
    }
    #endregion // MonoBehaviour
}
