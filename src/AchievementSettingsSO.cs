/*
 * Holds the achievement assets assigned in the inspector and exposes them in two forms. One is an
 * array copy made fresh on every read. The other is a dictionary that groups the assets by their
 * concrete runtime type. The dictionary is built on first access and then cached for as long as
 * this asset instance lives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AchievementSettings", menuName = "Global SO/Achievements Settings")]
public class AchievementSettingsSO : ScriptableObject
{
    [SerializeField] private List<AchievementBase> _achievements;

    public AchievementBase[] AchievementsArray => _achievements.ToArray();

    private Dictionary<Type, List<AchievementBase>> _achievementsDictionary;
    public Dictionary<Type, List<AchievementBase>> AchievementsDict
    {
        get
        {
            // Built only once, so later changes to _achievements are not reflected. Keys come from
            // GetType, so an achievement is filed under its exact class and never under a base
            // class.
            if (_achievementsDictionary == null)
            {
                _achievementsDictionary = new Dictionary<Type, List<AchievementBase>>();

                for (int i = 0; i < _achievements.Count; i++)
                {
                    AchievementBase achievement = _achievements[i];

                    Type type = achievement.GetType();

                    if (_achievementsDictionary.TryGetValue(type, out List<AchievementBase> list))
                    {
                        list.Add(achievement);
                    }
                    else
                    {
                        _achievementsDictionary[type] = new List<AchievementBase>() { achievement };
                    }
                }
            }

            return _achievementsDictionary;
        }
    }
}
