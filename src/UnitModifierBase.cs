/*
 * Base asset for every unit modifier: a flag set, a duration, display text and icons, and three
 * empty virtual hooks that the controller calls on activation, each frame while active, and on
 * removal.
 */
using System;
using UnityEngine;

public class UnitModifierBase : ScriptableObjectNestable
{
	[Flags]
	public enum EModifierFlags : ushort
	{
		PositiveEffect = 1 << 0,
		NegativeEffect = 1 << 1,

		Timed = 1 << 2,
		NonStackable = 1 << 3,

		PlayerBuildup = 1 << 4,
	}

	[EnumFlags]
	public EModifierFlags Flags;
	/// <summary>
	/// Read only for Timed modifiers, as seconds before scaling.
	/// </summary>
	public float Duration = -1.0f;

	public string Name;
	public string InfoScreenDescription;
	public virtual string InfoScreenValue => string.Empty;
	public Sprite Icon;
	public Sprite IconSmall;

	public virtual void OnStart(UnitController unitThis, HealthEntity healthEntity) { }
	public virtual void OnUpdate(UnitController unitThis, HealthEntity healthEntity) { }
	public virtual void OnEnd(UnitController unitThis, HealthEntity healthEntity) { }
}
