/*
 * Asset type for an achievement that uses only the shared base behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_MoonhungerEnabled", menuName = "Achievements/Moonhunger Enabled")]
public class AchievementMoonhungerEnabled : AchievementBase
{
}
