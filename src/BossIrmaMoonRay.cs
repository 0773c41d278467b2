/*
 * A beam is cast straight up from the object each physics step against ground-only level
 * collisions, out to 10 units. The line renderer, the box damage collider, the particles and the
 * hit visual are all stretched or moved to the hit point. SetDamaging switches the beam between a
 * harmless look and an active look: the collider, gradient, particle emission and hit visual all
 * turn on or off together.
 */
using UnityEngine;

public class BossIrmaMoonRay : MonoBehaviour
{
	[SerializeField]
	private LineRenderer _lineRenderer;

	[SerializeField]
	private BoxCollider2D _damageCollider;

	[SerializeField]
	private Gradient _gradientOff;

	[SerializeField]
	private Gradient _gradientOn;

	[SerializeField]
	private ParticleSystem _particles;

	[Header("VFX")]
	[SerializeField]
	private Transform _visualsOrigin;

	[SerializeField]
	private Transform _visualsHit;

	/// <summary>
	/// The beam length when the raycast hits nothing.
	/// </summary>
	private const float _maxDistance = 10f;

	/// <summary>
	/// Only y is ever written, so the end vertex sits on the local y axis at the beam length.
	/// </summary>
	private Vector3 _vertexPosition;

	private Vector2 _colliderSize;

	private Vector2 _colliderOffset;

	private ContactFilter2D _contactFilter;

	/// <summary>
	/// Shared results array from Constants; only element 0, the first hit, is read.
	/// </summary>
	private RaycastHit2D[] _hitPool;

	public void SetDamaging(bool value)
	{
		_damageCollider.gameObject.SetActive(value);
		_lineRenderer.colorGradient = (value ? _gradientOn : _gradientOff);
		ParticleSystem.EmissionModule emission = _particles.emission;
		emission.enabled = value;
		_visualsHit.gameObject.SetActive(value);
	}

	private void Awake()
	{
		_colliderSize = _damageCollider.size;
		_colliderOffset = _damageCollider.offset;
		_contactFilter = Constants.Physics.LevelCollisionsOnlyGroundContactFilter;
		_hitPool = Constants.Physics.RaycastHit2DPool;
	}

	private void Update()
	{
		// Resets the origin visual to world rotation every frame, so it does not turn with the
		// beam.
		_visualsOrigin.rotation = Quaternion.identity;
	}

	private void FixedUpdate()
	{
		float rayLength = _maxDistance;
		RaycastHit2D? hit = null;
		if (Physics2D.Raycast(base.transform.position, base.transform.up, _contactFilter, _hitPool, _maxDistance) > 0)
		{
			rayLength = _hitPool[0].distance;
			hit = _hitPool[0];
		}
		_vertexPosition.y = rayLength;
		_lineRenderer.SetPosition(1, _vertexPosition);
		_colliderSize.y = rayLength;
		_damageCollider.size = _colliderSize;
		// Centring the box at half its height makes it span from the origin to the hit point; a
		// 4-unit hit gives size.y 4 and offset.y 2.
		_colliderOffset.y = rayLength * 0.5f;
		_damageCollider.offset = _colliderOffset;
		_particles.transform.localPosition = _vertexPosition;
		_visualsHit.transform.localPosition = _vertexPosition;
		if (hit.HasValue)
		{
			// Aligns the hit visual with the surface normal. With no hit it keeps its last
			// rotation.
			_visualsHit.transform.rotation = Quaternion.LookRotation(Vector3.back, hit.Value.normal);
		}
	}
}
