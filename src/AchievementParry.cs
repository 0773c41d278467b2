/*
 * Asset type for an achievement that uses only the shared base behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_Parry", menuName = "Achievements/Parry")]
public class AchievementParry : AchievementBase
{
}
