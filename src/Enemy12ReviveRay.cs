/*
 * Particle ray from a parent unit to a grave that revives the grave once after a randomized delay.
 * Awake sets the timer, Init aims the ray, and Update keeps both ends tracking and fires the
 * spawn.
 */
using UnityEngine;

public class Enemy12ReviveRay : MonoBehaviour
{
	[SerializeField] private Transform _endingPos;
	[SerializeField] private ParticleSystem _particles;
	[SerializeField] private float _reviveDelay = 0.3f;
	[SerializeField] private float _reviveDelayRandomAdd = 0.5f;
	[SerializeField] private string _healSoundID;
	[SerializeField] private bool _spawnFriendlies;

	private UnitPawn _parentUnit;
	private UnitSpawnerGrave _targetGrave;
	/// <summary>
	/// Unity particle modules act as handles, so writing to these cached structs changes the
	/// particle system.
	/// </summary>
	private ParticleSystem.EmissionModule _emissionModule;
	private ParticleSystem.ShapeModule _shapeModule;

	private float _reviveTime;
	private bool _didRevive;
	
	public void Init(UnitPawn parentUnit, UnitSpawnerGrave targetUnit)
	{
		_parentUnit = parentUnit;
		_targetGrave = targetUnit;
		_endingPos.position = _targetGrave.transform.position;
		// The shape position is the offset from the ray's end point to the parent's raycast
		// target.
		_shapeModule.position = _parentUnit.BehaviourRaycastTarget.position - _endingPos.position;
		_emissionModule.enabled = true;
		if (!string.IsNullOrEmpty(_healSoundID))
		{
			AudioController.Play(_healSoundID, _targetGrave.transform.position);
		}
	}

	private void Awake()
	{
		_shapeModule = _particles.shape;
		_emissionModule = _particles.emission;
		// The delay is counted from Awake, not Init: 0.3 plus up to 0.5 gives a revive between 0.3
		// and 0.8 s.
		_reviveTime = Time.time + _reviveDelay + UnityEngine.Random.Range(0.0f, _reviveDelayRandomAdd);
	}

	// Update is called once per frame
	private void Update()
	{
		if (_targetGrave != null)
		{
			_endingPos.position = _targetGrave.transform.position;
		}
		if (_parentUnit != null && _parentUnit.BehaviourRaycastTarget != null)
		{
			_shapeModule.position = _parentUnit.BehaviourRaycastTarget.position - _endingPos.position;
		}
		// _didRevive latches, so the grave spawns once; a destroyed grave never spawns.
		if (!_didRevive && Time.time > _reviveTime && _targetGrave != null)
		{
			_didRevive = true;
			_targetGrave.Spawn(_spawnFriendlies);
		}
	}
}
