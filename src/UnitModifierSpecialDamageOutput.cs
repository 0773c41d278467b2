using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier SpecialDamageOutput", menuName = "Unit Modifiers/Special Output Damage")]
public class UnitModifierSpecialDamageOutput : UnitModifierBase
{
	/// <summary>
	/// Multiplier on special damage output; 1 leaves it unchanged.
	/// </summary>
	public float SpecialOutputDamageModifier = 1f;
}
