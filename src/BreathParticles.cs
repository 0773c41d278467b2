/*
 * Fades breath particles with player stamina: Awake caches the particle modules and subscribes to
 * the stamina event, and each change switches emission and sets the start colour's alpha.
 */
using UnityEngine;

public class BreathParticles : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem _particles;

	[SerializeField]
	private PlayerPawn _player;

	[SerializeField]
	private AnimationCurve _transparency;

	private ParticleSystem.EmissionModule _pEmissionModule;

	private ParticleSystem.MainModule _pMainModule;

	private void OnStaminaChanged(float current, float total)
	{
		float staminaPercent = _player.StaminaPercent;
		_pEmissionModule.enabled = staminaPercent < 0.9f;
		if (staminaPercent < 0.9f)
		{
			// startColor is a struct copy, so both alphas are set on it and written back; at 0.5
			// stamina both take the curve's value at 0.5.
			ParticleSystem.MinMaxGradient startColor = _pMainModule.startColor;
			Color endColor = startColor.colorMin;
			endColor.a = _transparency.Evaluate(staminaPercent);
			startColor.colorMin = endColor;
			endColor = startColor.colorMax;
			endColor.a = _transparency.Evaluate(staminaPercent);
			startColor.colorMax = endColor;
			_pMainModule.startColor = startColor;
		}
	}

	private void Awake()
	{
		_pEmissionModule = _particles.emission;
		_pMainModule = _particles.main;
		_player.OnStaminaChanged += OnStaminaChanged;
	}

	private void OnDestroy()
	{
		_player.OnStaminaChanged -= OnStaminaChanged;
	}
}
