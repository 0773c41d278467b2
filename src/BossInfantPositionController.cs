/*
 * Hands out boss positions from a fixed set and keeps a reservation list so two users never get
 * the same point. It also maps the player's x onto a clone line. GetNewPositionForStage0 releases
 * the caller's current point, then picks a random free point within a distance band from it. If
 * none fits, it falls back to the first free point in array order. A returned point stays in
 * _usedPositions until FreePosition or a later GetNewPositionForStage0 call releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossInfantPositionController : MonoBehaviour
{
    [SerializeField] private Transform[] _positions = null;
    [SerializeField] private Vector2 _stage0pickRange;
    [SerializeField] private Transform _playerLimitLeft = null;
    [SerializeField] private Transform _playerLimitRight = null;
    [SerializeField] private Transform _cloneLimitLeft = null;
    [SerializeField] private Transform _cloneLimitRight = null;
    private List<Transform> _usedPositions = new List<Transform>();

    public Vector2 GetPositionForClone(Vector2 playerPos)
    {
        // InverseLerp clamps t to 0..1: player x = 2 between limits 0 and 8 gives t = 0.25, a
        // quarter of the way from the left clone limit.
        float t = Mathf.InverseLerp(_playerLimitLeft.position.x, _playerLimitRight.position.x, playerPos.x);
        return Vector2.Lerp(_cloneLimitLeft.position, _cloneLimitRight.position, t);
    }

    public void FreePosition(Transform currentPosition)
    {
        _usedPositions.Remove(currentPosition);
    }

    public Transform GetNewPositionForStage0(Transform currentPosition)
    {
        Transform newPos = null;
        float d = 0f;
        Transform p;
        List<Transform> availablePositions = new List<Transform>();
        if (currentPosition != null)
        {
            _usedPositions.Remove(currentPosition);
        }
        for (int i = 0; i < _positions.Length; i++)
        {
            p = _positions[i];
            // With a null currentPosition no candidate is collected, so selection goes straight to
            // the fallback loop.
            if (currentPosition != null && !_usedPositions.Contains(p))
            {
                d = Vector2.Distance(p.position, currentPosition.position);
                // The lower bound is exclusive and the upper inclusive: with range (3, 6),
                // distance 3 is rejected and 6 accepted. The just-released current point (distance
                // 0) is excluded whenever x ≥ 0.
                if (_stage0pickRange.x < d && d <= _stage0pickRange.y)
                {
                    availablePositions.Add(p);
                }
            }
        }
        if (availablePositions.Count > 0)
        {
            newPos = availablePositions[Random.Range(0, availablePositions.Count)];
            _usedPositions.Add(newPos);
            availablePositions.Clear();
            return newPos;
        }
        // The fallback can return the point that was just released.
        for (int j = 0; j < _positions.Length; j++)
        {
            if (!_usedPositions.Contains(_positions[j]))
            {
                newPos = _positions[j];
                _usedPositions.Add(newPos);
                availablePositions.Clear();
                return newPos;
            }
        }
        availablePositions.Clear();
        // Returns null when every point is reserved.
        return newPos;
    }
}
