/*
 * Picks a random anchor transform for the boss to move to. It prefers anchors other than the last
 * one handed out that are farther than _minimumChangeRange from the current position. If none
 * qualify, it falls back to any anchor. FreePosition clears the remembered anchor so it can be
 * chosen again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossMoon2PositionController : MonoBehaviour
{
	[SerializeField]
	private Transform[] _positions;

	[SerializeField]
	private float _minimumChangeRange;

	private Transform _usedPosition;

	public void FreePosition()
	{
		_usedPosition = null;
	}

	public Transform GetNewPosition(Transform currentPosition)
	{
		Transform newPosition = null;

		Transform candidate;
		List<Transform> candidates = new List<Transform>();

		for (int i = 0; i < _positions.Length; i++)
		{
			candidate = _positions[i];

			// For example, with anchors 2, 5 and 9 units away and a range of 4, only the 5 and 9
			// unit anchors qualify, unless one is the used anchor.
			if (_usedPosition != candidate && Vector2.Distance(candidate.position, currentPosition.position) > _minimumChangeRange)
			{
				candidates.Add(candidate);
			}
		}

		if (candidates.Count > 0)
		{
			newPosition = candidates[Random.Range(0, candidates.Count)];
			_usedPosition = newPosition;
			return newPosition;
		}

		// Fallback when every anchor is excluded; it can return the used anchor or one close to
		// the current position. An empty _positions array makes Random.Range return 0 and the
		// index fails.
		newPosition = _positions[Random.Range(0, _positions.Length)];
		_usedPosition = newPosition;
		return newPosition;
	}
}
