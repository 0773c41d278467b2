/*
 * A root node of the skill tree that belongs to one category and reports whether that category is
 * unlocked, using the flags in the active save's player data. SkillTreeSO uses it to lock or open
 * the spells linked to it.
 */
using UnityEngine;
using NodeTree;

namespace MoonscarsSkillTree
{
    public class SkillTreeStartNode : NodeBase
    {
        [System.Serializable]
        public enum EType
        {
            Spells = 0,
            Buffs = 1,
            CombatSkills = 2
        }

        [SerializeField] private EType _type;

        public EType Type => _type;

        /// <summary>
        /// Any type other than Spells or Buffs reads the combat skills flag, so a newly added enum
        /// value would also land in that branch.
        /// </summary>
        public bool GetIsUnlocked()
        {
            var activeSave = SaveSystem.SavesHandler.ActiveSave;
            if (_type == EType.Spells)
            {
                return activeSave.PlayerData.SkillTreeUnlockedSpells;
            }
            else if (_type == EType.Buffs)
            {
                return activeSave.PlayerData.SkillTreeUnlockedBuffs;
            }
            else
            {
                return activeSave.PlayerData.SkillTreeUnlockedCombatSkills;
            }
        }
    }
}
