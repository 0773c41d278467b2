/*
 * Plays a looping fly sound from enable to disable or death, and switches its clip between the
 * calm and aggro IDs whenever the engaged state is set.
 */
using ClockStone;
using UnityEngine;

public class UnitPawnEnemy7Mosquito : UnitPawnAirborne
{
	[Header("Mosquito")]

	[SerializeField] private string _flySimpleSoundID;
	[SerializeField] private string _flyAggroSoundID;

	AudioObject _flySound;

	public override bool IsEngagedWithPlayer
	{
		get { return base.IsEngagedWithPlayer; }
		set
		{
			base.IsEngagedWithPlayer = value;

			if (value)
			{
				// With no sound playing, for example after death, an engagement change leaves
				// audio silent.
				if (_flySound != null)
					_flySound.PlayNow(_flyAggroSoundID);
			}
			else
			{
				if (_flySound != null)
					_flySound.PlayNow(_flySimpleSoundID);
			}
		}
	}

	/// <summary>
	/// Stops the loop on death, so a later disable finds nothing to stop.
	/// </summary>
	public override void Die_Internal(int deathAnimationIndex = 0)
	{
		base.Die_Internal(deathAnimationIndex);

		if (_flySound != null)
		{
			_flySound.Stop();
			_flySound = null;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		_flySound = AudioController.Play(_flySimpleSoundID, transform);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (_flySound != null)
		{
			_flySound.Stop();
			_flySound = null;
		}
	}
}
