/*
 * Coordinates the two lateral tentacles. It casts rays up to 30 units right and left to find wall
 * x positions, expands each tentacle toward its wall, and waits until both have raised
 * OnReachedWall. It then retracts both together. Awake subscribes one handler to both tentacles;
 * the handler tells them apart by comparing against the left reference.
 */
using System.Collections;
using UnityEngine;

public class BossInfantWideTentaclesController : MonoBehaviour
{
    [SerializeField] private BossInfantWideTentacle _s1lateralTentacleRight = null;
    [SerializeField] private BossInfantWideTentacle _s1lateralTentacleLeft = null;
    private bool _leftDone = false;
    private bool _rightDone = false;

    public void Launch()
    {
        StartCoroutine(CActivity());
    }

    private IEnumerator CActivity()
    {
        // Resetting the flags lets Launch run again after a previous cycle.
        _leftDone = _rightDone = false;
        //Expand lateral tentacle R
        Physics2D.Raycast(transform.position, Vector2.right, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 30f);
        // The wall's x is read from the first entry of the shared hit pool that the raycast just
        // filled.
        float rightWallX = Constants.Physics.RaycastHit2DPool[0].point.x;
        _s1lateralTentacleRight.Expand(rightWallX);

        //Expand lateral tentacle L
        Physics2D.Raycast(transform.position, Vector2.left, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, 30f);
        float leftWallX = Constants.Physics.RaycastHit2DPool[0].point.x;
        _s1lateralTentacleLeft.Expand(leftWallX);

        // The do-while always yields at least one frame before checking the flags.
        do
        {
            yield return null;
        } while (!_leftDone || !_rightDone);

        _s1lateralTentacleLeft.Retract();
        _s1lateralTentacleRight.Retract();
        yield break;
    }

    private void OnTentacleReachedWall(BossInfantWideTentacle tentacle)
    {
        if (tentacle == _s1lateralTentacleLeft)
        {
            _leftDone = true;
        }
        else
        {
            // Any sender other than the left tentacle counts as the right one.
            _rightDone = true;
        }
    }

    private void Awake()
    {
        _s1lateralTentacleLeft.OnReachedWall += OnTentacleReachedWall;
        _s1lateralTentacleRight.OnReachedWall += OnTentacleReachedWall;
    }
}
