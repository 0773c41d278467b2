/*
 * Replaces the base update entirely: it finishes completed commands itself and, each frame, flies
 * to a clone position derived from the player.
 */
using UnityEngine;

public class UnitControllerBossInfantCloneS1 : UnitControllerBossInfant
{
	protected override void Update()
	{
		if (_activeCommand != null && _activeCommand.ValidateCompleted())
		{
			_activeCommand.SuccessStop();
			_activeCommand = null;
		}
		if (!(_playerController == null))
		{
			Vector2 newPos = _positionController.GetPositionForClone(_playerController.transform.position);
			SetFlyingPosition(newPos);
		}
	}
}
