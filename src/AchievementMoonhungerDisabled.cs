/*
 * Asset type for an achievement that uses only the shared base behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_MoonhungerDisabled", menuName = "Achievements/Moonhunger Disabled")]
public class AchievementMoonhungerDisabled : AchievementBase
{
}
