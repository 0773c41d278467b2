/*
 * Destroys its object on any damage from the linked receiver, optionally spawning a prefab whose
 * gibs are pushed horizontally away from the player. Subclasses extend DestroyThis and Awake and
 * call the base versions.
 */
using UnityEngine;

public class DestructableSimple : MonoBehaviour
{
	[SerializeField] protected DamageReceiver _damageReceiver = null;
	[SerializeField] protected GameObject _spawnOnDestroy = null;
	[SerializeField] protected float _spawnOnDestroyGibsForce = 2f;


	protected virtual void DestroyThis()
	{
		_damageReceiver.OnDamageReceived -= OnDamageReceived;

		if (_spawnOnDestroy != null)
		{
			GameObject spawnedObject = Instantiate(_spawnOnDestroy, transform.position, Quaternion.identity, null);

			GibsController gibsController = spawnedObject.GetComponentInChildren<GibsController>();
			if (gibsController != null)
			{
				// Mathf.Sign gives +1 when the object is right of or level with the player and −1
				// when left, so gibs fly away from the player; this needs a player in the scene.
				float sign = Mathf.Sign(transform.position.x - SceneController.Instance.Player.BehaviourRaycastTarget.position.x);
				gibsController.SetInheritedVelocity(new Vector2(_spawnOnDestroyGibsForce * sign, 0));
			}
		}
		
		Destroy(gameObject);
	}
	
	private void OnDamageReceived(int amount, DamagingTrigger source)
	{
		DestroyThis();
	}


	protected virtual void Awake()
	{
		_damageReceiver.OnDamageReceived += OnDamageReceived;
	}

	protected virtual void OnDestroy()
	{
		_damageReceiver.OnDamageReceived -= OnDamageReceived;
	}
}
