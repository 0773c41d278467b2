/*
 * Buff spell that, after the base costs, registers each configured modifier on the player and,
 * when a buff effect prefab is set, spawns it on the player and starts it for _buffEffectDuration
 * scaled by the player's buff time multiplier.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item_ActiveModifiersApply", menuName = "Player Items/Spells/Base Apply Modifiers")]
public class PlayerItemSpellModifiersApply : PlayerItemSpell
{
    [Header("Item-Spell-Modifiers")]
    [SerializeField] private UnitModifierBase[] _modifiersToApply;
    [SerializeField] private float _buffEffectDuration = 10f;
    [SerializeField] private BuffEffectController _buffEffectPrefab;


    public override void DoAction(PlayerPawn player)
    {
        base.DoAction(player);
        for (int i = 0; i < _modifiersToApply.Length; i++)
        {
            player.ModifierController.RegisterModifierSelf(_modifiersToApply[i]);
        }

        if (_buffEffectPrefab != null)
        {
            Transform spawnBuffEffect = player.EffectsSpawner.SpawnEffectLocal(_buffEffectPrefab.transform, _spawnFromBehaviourRaycastPosition, float.MaxValue);
            // The spawned prefab must carry a BuffEffectController; e.g. 10 s at a multiplier of
            // 1.5 lasts 15 s.
            spawnBuffEffect.GetComponent<BuffEffectController>().Init(_buffEffectDuration * player.ModifierController.BuffTimeMultiplier);
        }
    }
}
