/*
 * Adds the player-only settings a trigger exposes: the mana reward the player group grants per
 * hit, and special-attack and parry-attack flags.
 */
using UnityEngine;

public class DamagingTriggerPlayer : DamagingTrigger {
    [Header("Player Specifics")]
    [SerializeField]
    [Range(0f, 1000f)]
    private int _manaPoints = 50;

    [SerializeField]
    private bool _isSpecialAttack;

    [SerializeField]
    private bool _isParryAttack;

    public int ManaPointsReward => _manaPoints;

    public bool IsSpecialAttack => _isSpecialAttack;

    public bool IsParryAttack => _isParryAttack;
}
