/*
 * Asset type for an achievement that uses only the shared base behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_EventTriggered", menuName = "Achievements/Event Triggered")]
public class AchievementEventTriggered : AchievementBase
{
}
