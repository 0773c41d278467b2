/*
 * Asset type for an achievement that uses only the shared base behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_AllAchievements", menuName = "Achievements/All Achievements")]
public class AchievementAllAchievements : AchievementBase
{
}
