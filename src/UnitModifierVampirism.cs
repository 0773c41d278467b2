/*
 * Asset holding only a vampirism multiplier, zero unless set.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Vampirism", menuName = "Unit Modifiers/Vampirism")]
public class UnitModifierVampirism : UnitModifierBase
{
	public float VampirismMultiplier;
}
