/*
 * Breaks on the first damage from the DamageReceiver on the same object, spawning an optional
 * prefab and playing an optional sound before destroying itself.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class DestructableVase : MonoBehaviour
{
	[SerializeField] private Transform _spawnOnDestroy = null;
	[SerializeField][Range(0f, 1f)] private float _dropGoldChance = 0.5f;
	[SerializeField] private Vector2Int _dropGoldRange = new Vector2Int(1, 3);
	[SerializeField] private Transform _goldDropPosition = null;
	[SerializeField] private Transform _goldDropParticles = null;
	[SerializeField] private string _destroySoundID = null;

	private DamageReceiver _damageReceiver = null;


	private void DestroyVase()
	{
		if (_spawnOnDestroy != null)
		{
			// Spawned under the vase's parent rather than the scene root, so the debris stays in
			// the same hierarchy.
			Instantiate(_spawnOnDestroy, transform.position, Quaternion.identity, transform.parent); ;
		}

		if (!string.IsNullOrEmpty(_destroySoundID))
		{
			AudioController.Play(_destroySoundID, transform.position, null);
		}
		
		Destroy(gameObject);
	}
	
	private void OnDamageReceived(int dmg, DamagingTrigger sender)
	{
		DestroyVase();
	}


	private void Awake()
	{
		// Needs a DamageReceiver on this object; without one the subscription on the next line
		// throws.
		_damageReceiver = GetComponent<DamageReceiver>();
		_damageReceiver.OnDamageReceived += OnDamageReceived;
	}

	private void OnDestroy()
	{
		_damageReceiver.OnDamageReceived -= OnDamageReceived;
	}
}
