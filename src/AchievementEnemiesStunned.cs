/*
 * Asset type for an achievement that uses only the shared base behaviour.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_EnemiesStunned", menuName = "Achievements/Enemies Stunned")]
public class AchievementEnemiesStunned : AchievementBase
{
}
