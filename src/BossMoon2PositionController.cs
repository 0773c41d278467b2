using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks where the boss moves to next. It avoids repeating the last position and spots within
/// _minimumChangeRange of the current one.
/// </summary>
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
		Transform transform = null;

		Transform item;
		List<Transform> list = new List<Transform>();

		for (int i = 0; i < _positions.Length; i++)
		{
			item = _positions[i];

			if (_usedPosition != item && Vector2.Distance(item.position, currentPosition.position) > _minimumChangeRange)
			{
				list.Add(item);
			}
		}

		if (list.Count > 0)
		{
			transform = list[Random.Range(0, list.Count)];
			_usedPosition = transform;
			return transform;
		}

		// If no position qualifies, it falls back to any position, which can be the same one as
		// before.
		transform = _positions[Random.Range(0, _positions.Length)];
		_usedPosition = transform;
		return transform;
	}
}
