/*
 * Counts enemy deaths caused by one configured damage type, adding one to progress for each
 * matching death passed to EnemyDied.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_EnemyDeathBySource", menuName = "Achievements/Enemy Death By Source")]
public class AchievementEnemyDeathBySource : AchievementBase
{
    /// <summary>
    /// None is the value the serialized field starts from.
    /// </summary>
    public enum EDamageType
    {
        None,
        Spike,
        Effect
    }

    [SerializeField]
    private EDamageType _damageType = default;

    public void EnemyDied(EDamageType damageType)
    {
        if (_completed)
        {
            return;
        }

        if (damageType == _damageType)
        {
            Debug.Log($"kill type achievement: <color=cyan>{damageType}</color>");
            IncrementProgress();
        }
    }
}
