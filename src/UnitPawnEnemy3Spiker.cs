/*
 * Two animation events each spawn an attack at their own spawn point: a flame wave for the normal
 * attack and a fireball for the enraged one. Each spawned attack gets its speed, lifetime and the
 * unit's facing flag.
 */
using UnityEngine;

public class UnitPawnEnemy3Spiker : UnitPawn
{
    [Header("Wave")] 
    [SerializeField] private Enemy3Flame _flamePrefab;
    [SerializeField] private float _flameSpeed;
    [SerializeField] private float _flameLifetime;
    [SerializeField] private Transform _spawnPosWave;
    
    [Header("Projectile Enraged")] 
    [SerializeField] private Enemy3Fireball _fireballPrefab;
    [SerializeField] private float _fireballSpeed;
    [SerializeField] private float _fireballLifetime;
    [SerializeField] private Transform _spawnPosProjectile;

    private void Enemy3SpawnFlame()
    {
        Instantiate(_flamePrefab, _spawnPosWave.position, Quaternion.identity).Init(_flameSpeed, _flameLifetime, IsFlipX);
    }

    private void Enemy3SpawnFireball()
    {
        Instantiate(_fireballPrefab, _spawnPosProjectile.position, Quaternion.identity).Init(_fireballSpeed, _fireballLifetime, IsFlipX);
    }
}
