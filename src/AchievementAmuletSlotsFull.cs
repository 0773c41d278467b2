/*
 * Completes the achievement on an equip call once all equipped amulet slots hold an item.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_AmuletSlotsFull", menuName = "Achievements/Amulet Slots Full")]
public class AchievementAmuletSlotsFull : AchievementBase
{
    public void AmuletEquipped()
    {
        if (_completed)
        {
            return;
        }

        // Any empty slot ends the check early, so one null entry blocks completion.
        foreach (var item in PlayerInventory.AmuletsEquipped)
        {
            if (item == null)
            {
                return;
            }
        }

        CompleteAchievement();
    }
}
