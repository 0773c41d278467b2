/*
 * Asset holding a push force vector, zero unless set in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitModifier PlayerAttackPushForceOverride", menuName = "Unit Modifiers/Player Attack Push Force Override")]
public class UnitModifierPlayerAttackPushForceOverride : UnitModifierBase{
    public Vector2 PushForce;
}
