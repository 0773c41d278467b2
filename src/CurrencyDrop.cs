using System.Collections;
using UnityEngine;

/// <summary>
/// Particle stream that flies from a source unit to a target unit; the currency is credited once,
/// at Init, not when the stream lands.
/// </summary>
public class CurrencyDrop : MonoBehaviour
{
	[System.Serializable] public enum EDropType
	{
		BonePowder,
		Gland,
	}

	[SerializeField] private Transform _endingPos;
	[SerializeField] private ParticleSystem _particleSystem;
	
	private const float k_lifetime = 3f;
	private const float k_delay = 1f;
	private float _deathTime = 0;
	private EDropType _dropType = 0;
	private int _dropAmount = 0;
	private Transform _parentUnit = null;
	private Transform _targetUnit = null;
	private ParticleSystem.EmissionModule _emissionModule;
	private ParticleSystem.ShapeModule _shapeModule;


	public void Init(EDropType dropType, int amount, Transform parentUnit, Transform targetUnit)
	{
        _dropType = dropType;
		_dropAmount = amount;
		_parentUnit = parentUnit;
		_targetUnit = targetUnit;

		// Emission rate scales with the amount, and glands emit 30 times denser, e.g. 5 glands
		// give a rate of 150.
		_emissionModule.rateOverTimeMultiplier = _dropAmount * (dropType == EDropType.BonePowder ? 1f : 30f);

		StartCoroutine(CAbsorb());
    }


    IEnumerator CAbsorb()
	{
		// The full amount is added to the inventory at once, so it stands even when a unit is gone
		// before the stream shows after its short pause.
		if (_dropType == EDropType.BonePowder)
		{
			PlayerInventory.AddGoldCurrentInstance(_dropAmount);
		}
		else if (_dropType == EDropType.Gland)
		{
			PlayerInventory.AddGlands(_dropAmount);
		}

		yield return new WaitForSeconds(0.25f);
		_endingPos.position = _targetUnit.position;
		_shapeModule.position = _parentUnit.position - _endingPos.position;
		_emissionModule.enabled = true;
		_particleSystem.gameObject.SetActive(true);
	}


	private void Awake()
	{
		_shapeModule = _particleSystem.shape;
		_emissionModule = _particleSystem.emission;
	}

	private void Update()
	{
		// If either end of the stream is gone, the drop removes itself.
		if (_targetUnit == null || _parentUnit == null)
		{
			Destroy(gameObject);
			return;
		}
		
		_endingPos.position = _targetUnit.position;
		// The shape offset is relative to the ending point, so it is refreshed every frame while
		// both units move.
		_shapeModule.position = _parentUnit.position - _endingPos.position;
	}
}
