/*
 * Places a ground mine where the minelayer stands when its animation calls for one. The mine is
 * snapped to level geometry found just below the laying point and mirrored when the unit faces the
 * other way.
 */
using UnityEngine;

public class UnitPawnEnemy13Minelayer : UnitPawn
{
    [Header("Enemy 13 Minelayer")]
    [SerializeField] private Transform _mineLayingPosition;
    [SerializeField] private GroundMine _minePrefab;

    void OnAnimationCallbackLayMine()
    {
        // The ray starts 0.2 above the laying point and runs 0.4 down, so ground up to 0.2 above
        // or below the point counts. Otherwise no mine is placed and a message is logged.
        if (Physics2D.Raycast(_mineLayingPosition.position + new Vector3(0f, 0.2f, 0f),
            Vector2.down, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 0.4f) > 0)
        {
            Vector3 spawnPosition = Constants.Physics.RaycastHit2DPool[0].point;
            spawnPosition.z = -1.1f;
            var bombInstance = Instantiate(_minePrefab, spawnPosition, Quaternion.identity);
            if (IsFlipX)
            {
                bombInstance.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        else
        {
            Debug.Log("UnitPawnEnemy13Minelayer::OnAnimationCallbackLayMine() - Raycast failed to determine mine spawn position.");
        }
    }
}
