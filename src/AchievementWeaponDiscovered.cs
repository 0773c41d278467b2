/*
 * Completes once the active save lists at least as many discovered weapons as there are weapon
 * types; the weaponType argument is not inspected.
 */
using static Constants.PlayerRelated;
using SaveSystem;
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_WeaponDiscovered", menuName = "Achievements/Special Weapon Discovered")]
public class AchievementWeaponDiscovered : AchievementBase
{
    public void WeaponDiscovered(EPlayerWeaponType weaponType)
    {
        if (SavesHandler.ActiveSave.PlayerData.DiscoveredWeapons.Count >= WeaponTypesCount)
        {
            CompleteAchievement();
        }
    }
}
