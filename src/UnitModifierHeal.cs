/*
 * Heals HealPerSecond once on start when OnStartOnly is set, otherwise HealPerSecond times
 * deltaTime each frame. For example, 10 per second at 50 frames per second heals 0.2 a frame.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier Heal", menuName = "Unit Modifiers/Heal")]
public class UnitModifierHeal : UnitModifierBase
{
	public float HealPerSecond;
	public bool OnStartOnly;

	public override void OnStart(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnStart(unitThis, healthEntity);

		if (OnStartOnly)
		{
			healthEntity.TakeHeal(HealPerSecond);
		}
	}

	public override void OnUpdate(UnitController unitThis, HealthEntity healthEntity)
	{
		base.OnUpdate(unitThis, healthEntity);

		if (!OnStartOnly)
		{
			healthEntity.TakeHeal(HealPerSecond * Time.deltaTime);
		}
	}
}
