/*
 * Throws a grenade at the player target's current position from an animation event, and adds a
 * self-destruct effect when partial gibs spawn.
 */
using ClockStone;
using UnityEngine;

public class UnitPawnEnemy8Grenadier : UnitPawn
{
	[Header("Grenadier")]
	[SerializeField] private Enemy8Grenade _grenadePrefab;
	[SerializeField] private Transform		_grenadeThrowStartPos;
	[SerializeField] private Transform		_selfDestructPrefabFX;

	public override void SpawnGibsPartial()
	{
		base.SpawnGibsPartial();

		Instantiate(_selfDestructPrefabFX, transform.position, Quaternion.identity);
	}

	private void OnAnimationCallbackThrowGrenade()
	{
		// Returns early if there is no behaviour or no player target, so no grenade is created.
		if (_behaviourInstance == null || _behaviourInstance.PlayerTargetUnit == null)  return;

		Enemy8Grenade grenade			= Instantiate(_grenadePrefab, _grenadeThrowStartPos.position, Quaternion.identity);

		UnitController playerTarget		= _behaviourInstance.PlayerTargetUnit;
		grenade.Init(playerTarget.transform.position);
	}
}
