/*
 * Waits until the scene controller and its player exist, then launches a projectile from this
 * object every interval, aimed to land at the player's raycast target.
 */
using System.Collections;
using UnityEngine;

public class TEMP_BallisticSpawner : MonoBehaviour
{
    [SerializeField] private float _interval = 5f;
    [Space]
    [SerializeField] private float _heightAdd = 1f;
    [SerializeField] private BallisticProjectile _projectilePrefab;

    private PlayerController _player;
    
    private IEnumerator CLife()
    {
        while (true)
        {
            // The wait comes before the spawn, so the first shot comes one full interval after the
            // loop starts.
            yield return new WaitForSeconds(_interval);
            
            var projectile = Instantiate(_projectilePrefab, transform.position, Quaternion.identity);
            projectile.SetTargetLandPos(_player.BehaviourRaycastTarget.position, _heightAdd);
        }
    }

    private IEnumerator Start()
    {
        // Both loops poll once per frame, so _player is set before CLife reads it.
        while (Singleton<SceneController>.Instance == null)
            yield return null;
        
        while (Singleton<SceneController>.Instance.Player == null)
            yield return null;

        _player = Singleton<SceneController>.Instance.Player;

        StartCoroutine(CLife());
    }
}
