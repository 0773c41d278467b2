/*
 * Adds a pulsing glow and a chase sound to the base pawn. Each frame, Update advances a phase
 * faster while engaged and writes its sine, or an override value, into the glow renderer's
 * property block. Setting the engaged state starts or stops a looping chase sound.
 */
using ClockStone;
using UnityEngine;

public class UnitPawnEnemy5Unstable : UnitPawn
{
	[Header("Unstable")]
	[SerializeField] private SpriteRenderer _glowSpriteRenderer;
	[SerializeField] private float _glowSpeedRest = 4.0f;
	[SerializeField] private float _glowSpeedCombat = 20.0f;
	[SerializeField] private string _chaseSoundID;

	/// <summary>
	/// These are serialized but hidden from the inspector. When the enabled flag is set, the
	/// override value replaces the sine glow.
	/// </summary>
	[SerializeField, HideInInspector] float _animGlowOverrideValue;
	[SerializeField, HideInInspector] bool _animGlowOverrideEnabled;

	Material _glowMaterial;
	int _glowPropertyID;
	MaterialPropertyBlock _glowPropertyBlock;
	float _glowTime;

	AudioObject _chaseSound;

	public override bool IsEngagedWithPlayer
	{
		get { return base.IsEngagedWithPlayer; }
		set
		{
			base.IsEngagedWithPlayer = value;

			if (value)
			{
				// The null check keeps repeated true assignments from starting a second chase
				// sound.
				if (_chaseSound == null)
				{
					_chaseSound = AudioController.Play(_chaseSoundID, transform);
				}
			}
			else if (_chaseSound != null)
			{
				_chaseSound.Stop();
				_chaseSound = null;
			}
		}
	}

	private void OnAnimationCallbackSacrifice()
	{
		_healthEntity.Die(5);
	}

	protected override void Awake()
	{
		base.Awake();

		_glowPropertyID					= Shader.PropertyToID("_GlowValue");
		_glowPropertyBlock				= new MaterialPropertyBlock();
	}

	protected override void Update()
	{
		base.Update();

		_glowSpriteRenderer.GetPropertyBlock(_glowPropertyBlock);

		_glowTime						+= Time.deltaTime * (IsEngagedWithPlayer ? _glowSpeedCombat : _glowSpeedRest);
		// Wraps the phase so it stays bounded during long play.
		if (_glowTime > 100f) _glowTime -= 100f;

		_glowPropertyBlock.SetFloat(_glowPropertyID, _animGlowOverrideEnabled ? _animGlowOverrideValue : Mathf.Sin(_glowTime));

		_glowSpriteRenderer.SetPropertyBlock(_glowPropertyBlock);
	}
}
