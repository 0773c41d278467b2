/*
 * Asset type for an achievement that uses only the shared base behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_PlayerDeaths", menuName = "Achievements/Player Deaths")]
public class AchievementPlayerDeaths : AchievementBase
{
}
