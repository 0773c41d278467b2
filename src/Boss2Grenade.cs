/*
 * Gives a thrown grenade a launch velocity and a fuse, then spawns an explosion prefab and
 * destroys itself on its first collision or once the fuse runs out.
 */
using UnityEngine;

public class Boss2Grenade : MonoBehaviour
{
	[SerializeField] private Rigidbody2D _rb;
	public Rigidbody2D Rigidbody2D			=> _rb;
	[SerializeField] private Collider2D _collisionCollider;
	public Collider2D CollisionCollider		=> _collisionCollider;
	[SerializeField] private Transform _explosionPrefab;

	private float _explodeTime;

	public void Init(Vector2 velocity, float timer)
	{
		_rb.velocity = velocity;
		// The fuse is kept as an absolute deadline: a timer of 2 at time 10 explodes on the first
		// Update after time 12.
		_explodeTime = Time.time + timer;
	}

	private void Explode()
	{
		Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		Explode();
	}

	private void Update()
	{
		if (Time.time > _explodeTime)
		{
			Explode();
		}
	}
}
