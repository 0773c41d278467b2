/*
 * On its animation event, spawns one projectile at the shoot point and passes the unit's facing
 * flag to its Init.
 */
using UnityEngine;

public class UnitPawnEnemy20Provocator : UnitPawn
{
    [Header("Provocator")] 
    [SerializeField] private Enemy20ProvocatorProjectile _projectilePrefab;
    [SerializeField] private Transform _projectileShootPosition;

    private void OnAnimationCallbackSpawnProjectile()
    {
        Instantiate(_projectilePrefab, _projectileShootPosition.position, Quaternion.identity).Init(IsFlipX);
    }
}
