/*
 * Finds a stunned enemy among the units tracked by a trigger. It returns the first tracked unit
 * whose animator reports stunned, or null.
 */
using ClockStone;
using UnityEngine;

public class PlayerParryController : MonoBehaviour
{
	[SerializeField]
	private UnitTrigger _unitTrigger;

	public UnitController GetStunnedEnemy()
	{
		UnitController[] trackedUnits = _unitTrigger.GetTrackedUnits();
		for (int i = 0; i < trackedUnits.Length; i++)
		{
			if (trackedUnits[i].UnitPawn.UnitAnimatorController.IsStunned)
			{
				return trackedUnits[i];
			}
		}
		return null;
	}

	private void Awake()
	{
	}

	private void OnDestroy()
	{
	}
}
