/*
 * Asset holding only a move speed multiplier, 1 by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier MoveSpeed", menuName = "Unit Modifiers/Move Speed")]
public class UnitModifierMoveSpeed : UnitModifierBase
{
	public float Multiplier = 1f;
}
