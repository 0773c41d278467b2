/*
 * A skill tree node that holds one spell plus an availability set of other spells. SkillTreeSO
 * treats owning any spell in that set the same as owning this node's spell.
 */
using NodeTree;
using UnityEngine;

namespace MoonscarsSkillTree
{
    /// <summary>
    /// Represents a Spell (Weapon, Gear piece, ...) on the skill tree.
    /// </summary>
    public class SkillTreeNode : NodeBase
    {
        [SerializeField] private PlayerItemSpell _spell = null;

        [SerializeField] private PlayerItemSpell[] _availabilitySet = null;

        public virtual string WindowLabel
        {
            get
            {
                // With no spell assigned, the node shows "<empty>" so it still has a label.
                if (_spell != null)
                {
                    return _spell.NameLocalized;
                }
                return "<empty>";

            }
        }
        public PlayerItemSpell Spell => _spell;

        public PlayerItemSpell[] AvailabilitySet => _availabilitySet;
    }
}
