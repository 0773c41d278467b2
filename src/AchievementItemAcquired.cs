/*
 * Completes at once when any item in the configured target list is acquired, without counting
 * progress.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Achievement_ItemAcquired", menuName = "Achievements/ItemAcquired")]
public class AchievementItemAcquired : AchievementBase
{
    [SerializeField]
    private List<PlayerItemBaseSO> _targets = default;

    public void ItemAcquired(PlayerItemBaseSO item)
    {
        if (_completed)
        {
            return;
        }

        // Uses default equality of List.Contains on the item reference.
        if (_targets.Contains(item))
        {
            CompleteAchievement();
        }
    }
}
