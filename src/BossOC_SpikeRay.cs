/*
 * A telegraph line from a point to the first level surface along a direction. Its end alpha
 * follows a curve over _duration seconds, and then it destroys itself. Init does the raycast and
 * returns the hit point, which callers use as a spear target.
 */
using UnityEngine;

public class BossOC_SpikeRay : MonoBehaviour
{
	[SerializeField]
	private LineRenderer _lineRenderer;

	[SerializeField]
	private AnimationCurve _alphaCurve;

	[SerializeField]
	[Range(0f, 1f)]
	private float _lengthCut;

	[SerializeField]
	private float _duration = 1f;

	private float _startTime;

	private float _endTime;

	/// <summary>
	/// The cast starts radiusEndMin along the direction and covers radiusEndMax minus radiusEndMin,
	/// so by default it reaches 30 units from the spawn point.
	/// </summary>
	public Vector2 Init(Vector2 direction, float radiusEndMax = 30f, float radiusEndMin = 0f)
	{
		if (Physics2D.Raycast((Vector2)base.transform.position + direction.normalized * radiusEndMin, direction, Constants.Physics.LevelCollisionsContactFilter, Constants.Physics.RaycastHit2DPool, radiusEndMax - radiusEndMin) == 0)
		{
			// With no level hit, the ray destroys itself and returns Vector2.zero.
			Object.Destroy(base.gameObject);
			return Vector2.zero;
		}
		Vector3 hitPoint = Constants.Physics.RaycastHit2DPool[0].point;
		// Sets the line's depth to -3; the returned Vector2 drops this z.
		hitPoint.z = -3f;
		_lineRenderer.SetPosition(0, Vector3.Lerp(base.transform.position, hitPoint, _lengthCut));
		_lineRenderer.SetPosition(1, hitPoint);
		return hitPoint;
	}

	private void OnEnable()
	{
		// OnEnable runs on Instantiate, before Init, so the timer starts at spawn.
		_startTime = Time.time;
		_endTime = _startTime + _duration;
	}

	private void Update()
	{
		if (Time.time > _endTime)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		// Normalised 0-to-1 progress over the lifetime; it feeds the alpha curve.
		float t = Mathf.InverseLerp(_startTime, _endTime, Time.time);
		float a = _alphaCurve.Evaluate(t);
		Color endColor = _lineRenderer.endColor;
		endColor.a = a;
		_lineRenderer.endColor = endColor;
	}
}
