/*
 * Chooses where a boss head moves next from a set of placed transforms. It keeps the last position
 * it handed out as reserved, so that position is skipped until FreePosition clears it. Candidates
 * must also lie farther than _minimumChangeRange from the current position.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossLaiosHeadPositionController : MonoBehaviour
{
    [SerializeField] private Transform[] _positions;
    [SerializeField] private Transform[] _highestPositions;
    [SerializeField] private float _minimumChangeRange;

    private Transform _usedPosition;


    public void FreePosition()
    {
        _usedPosition = null;
    }

    public Transform GetNewPosition(Transform currentPosition)
    {
        Transform newPosition = null;

        List<Transform> posibleNewPos = new List<Transform>();
        for(int i=0; i< _positions.Length; ++i)
        {
            Transform checkPos = _positions[i];
            if(_usedPosition != checkPos &&
                (Vector2.Distance(checkPos.position, currentPosition.position) > _minimumChangeRange)
                )
            {
                posibleNewPos.Add(checkPos);
            }
        }

        if (posibleNewPos.Count > 0)
        {
            newPosition = posibleNewPos[Random.Range(0, posibleNewPos.Count)];
            _usedPosition = newPosition;
            return newPosition;
        }

        // Fallback when every position is reserved or too close: any entry may be returned,
        // including the current or reserved one. This needs a non-empty _positions.
        newPosition = _positions[Random.Range(0, _positions.Length)];
        _usedPosition = newPosition;

        return newPosition;
    }

    public Transform GetHighestPos(Vector2 from)
    {
        // Uniform random pick that does not reserve the position.
        return _highestPositions[Random.Range(0, _highestPositions.Length)];
    }
}
