/*
 * Completes when the player's upgrade of the configured type reaches either the target level or
 * that type's cap, whichever comes first.
 */
using static Constants.Progression;
using SaveSystem;
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_Upgrade", menuName = "Achievements/Upgrade")]
public class AchievementUpgrade : AchievementBase
{
    [SerializeField] EPlayerUpgradeTypes _targetUpgradeType;
    [SerializeField] int _targetUpgradeLevel;

    public void UpgradePicked(EPlayerUpgradeTypes type, int level)
    {
        if (_completed)
        {
            return;
        }

        // Any type other than Health or Damage uses the mana cap. If _targetUpgradeLevel were 5
        // and the cap 3, picking level 3 would already complete the achievement.
        int maxLevel = type == EPlayerUpgradeTypes.Health ? MaxUpgradesHealth : (type == EPlayerUpgradeTypes.Damage ? MaxUpgradesDamage : MaxUpgradesMana);
        if (_targetUpgradeType == type)
        {
            if (level >= _targetUpgradeLevel || level >= maxLevel)
            {
                CompleteAchievement();
            }
        }
    }
}
