/*
 * Completes when a set number of kills fall inside a time window, keeping a queue of recent kill
 * timestamps.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Achievement_KillsInTime", menuName = "Achievements/Kills In Time")]
public class AchievementKillsInTime : AchievementBase
{
    [Header("KillInTime details")]
    [SerializeField]
    private float _time = 3f;

    [SerializeField]
    private int _amount = 5;

    /// <summary>
    /// Between calls it holds at most _amount minus one times, since reaching _amount dequeues the
    /// oldest.
    /// </summary>
    private Queue<float> _killTimes = new Queue<float>();

    public override void RefreshData()
    {
        base.RefreshData();
        // Old timestamps are dropped so a refreshed achievement starts a new window.
        _killTimes.Clear();
    }

    public void EnemyDied()
    {
        if (_completed)
        {
            return;
        }

        _killTimes.Enqueue(Time.time);

        // Example: amount 5, time 3: on the fifth kill the oldest is removed and, if it was under
        // 3 seconds ago, the achievement completes; otherwise the four newest remain as a sliding
        // window.
        if (_killTimes.Count == _amount)
        {
            var firstTime = _killTimes.Dequeue();
            if (Time.time < firstTime + _time)
            {
                CompleteAchievement();
                _killTimes.Clear();
            }
        }
    }
}
