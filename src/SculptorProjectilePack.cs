/*
 * Spawns a random number of homing projectiles one at a time, and fires each one at the player
 * after a short wait. It starts by itself in Start, raises OnFinished when done and then destroys
 * itself. AbortSpawn cancels an unfinished run and removes the projectiles it spawned.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class SculptorProjectilePack : MonoBehaviour
{
    public Action<SculptorProjectilePack> OnFinished;


    [SerializeField]
    private List<BossInfantHomingProjectile> _activeProjectiles = new List<BossInfantHomingProjectile>();

    [SerializeField]
    private BossInfantHomingProjectile _projectilePrefab;

    [SerializeField]
    private Transform _spawnPos;
    [SerializeField]
    private Vector2Int _spawnCountRange;
    [SerializeField]
    private float _spawnTimeInterval;

    private Coroutine _spawnCoroutine;

    public void AbortSpawn()
    {
        if (_spawnCoroutine != null)
        {
            StopCoroutine(_spawnCoroutine);
            _spawnCoroutine = null;

            // Projectiles are destroyed only if spawning was still running; after a normal finish
            // they are left alone.
            for (int i = 0; i < _activeProjectiles.Count; i++)
            {
                BossInfantHomingProjectile proj = _activeProjectiles[i];
                if (proj != null)
                {
                    Destroy(proj.gameObject);
                }
            }
        }
    }


    private IEnumerator CSpawn()
    {
        Transform target = SceneController.Instance.Player.BehaviourRaycastTarget;
        // The int overload excludes the upper bound, so a range of (3, 6) gives 3 to 5
        // projectiles.
        int count = UnityEngine.Random.Range(_spawnCountRange.x, _spawnCountRange.y);
        Vector3 pos = _spawnPos.position;

        for (int i = 0; i < count; i++)
        {
            // Parented to the pack's parent, so destroying the pack does not destroy them.
            BossInfantHomingProjectile projectile = Instantiate(_projectilePrefab, pos, Quaternion.identity, transform.parent);
            projectile.Init(_spawnPos);
            _activeProjectiles.Add(projectile);

            // Each projectile waits one interval before it fires, and the next one spawns right
            // after.
            yield return new WaitForSeconds(_spawnTimeInterval);
            projectile.ShootTo(target);
        }

        _spawnCoroutine = null;

        OnFinished?.Invoke(this);
        Destroy(gameObject);
    }

    private void Start()
    {
        _spawnCoroutine = StartCoroutine(CSpawn());
    }

    private void OnDestroy()
    {
        AbortSpawn();

        _activeProjectiles.Clear();
    }
}
