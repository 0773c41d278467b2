/*
 * A skill tree asset that ranks a spell as Owned, Available or Locked using the player's inventory
 * and the tree's links. The checks run in order: ownership first, then the spell's node, then the
 * links returned for that node. A neighbouring start node opens the spell only if its category is
 * unlocked. A neighbouring spell node opens it if that node's spell, or any spell in its
 * availability set, is owned. DeepCloneInstance makes a copy whose nodes and links are separate
 * instances from the template's.
 */
using UnityEngine;
using NodeTree;

namespace MoonscarsSkillTree
{
    /// <summary>
    /// The actual skill tree: list of nodes and connections.
    /// </summary>
    [CreateAssetMenu(fileName = "New Skill Tree", menuName = "SkillTree")]
    public class SkillTreeSO : NodeTreeBase
    {
        public enum ESpellState
        {
            Locked = 0,
            Available = 1,
            Owned = 2
        }

        /// <summary>
        /// Will determin wether a spell is owned, available to be bought, or Locked.
        /// </summary>
        public ESpellState GetSpellAvailability(PlayerItemSpell spell)
        {
            // Already owned?
            if (PlayerInventory.IsItemOwned(spell))
            {
                return ESpellState.Owned;
            }

            var nodeInfo = GetSpellNodeInfo(spell);
            // Not found on the tree
            if (nodeInfo == null)
            {
                return ESpellState.Locked;
            }

            // GetSpellNodeInfo only returns nodes that are SkillTreeNode, so this cast is not
            // null. Owning any spell in the availability set also counts as Owned.
            SkillTreeNode spellNode = nodeInfo.Node as SkillTreeNode;
            for (int i = 0; i < spellNode.AvailabilitySet.Length; i++)
            {
                if (PlayerInventory.IsItemOwned(spellNode.AvailabilitySet[i]))
                {
                    return ESpellState.Owned;
                }
            }

            var connections = GetConnectedLinks(nodeInfo, -1);
            for (int i = 0; i < connections.Count; i++)
            {
                // Only incoming links are taken, so the link's start is the neighbouring node.
                var pairedNodeInfo = GetNodeInfo(connections[i].NodeStartID);
                var pairedStartNode = pairedNodeInfo.Node as SkillTreeStartNode;

                // The first start node met decides the result outright, locked or available, and
                // no later links are checked, so link order matters.
                if (pairedStartNode != null)
                {
                    if (!pairedStartNode.GetIsUnlocked())
                    {
                        return ESpellState.Locked;
                    }
                    return ESpellState.Available;

                }

                var pairedSpellNode = pairedNodeInfo.Node as SkillTreeNode;
                // A spell neighbour opens the spell as soon as its own spell or any spell in its
                // availability set is owned; otherwise the next link is tried.
                if (PlayerInventory.IsItemOwned(pairedSpellNode.Spell))
                {
                    return ESpellState.Available;
                }
                else
                {
                    foreach (var spellInAvailabilitySet in pairedSpellNode.AvailabilitySet)
                    {
                        if (PlayerInventory.IsItemOwned(spellInAvailabilitySet))
                        {
                            return ESpellState.Available;
                        }
                    }
                }
            }

            // Reached when no link opened the spell, including when the node has no links at all.
            return ESpellState.Locked;
        }

        /// <summary>
        /// Linear search that returns the first SkillTreeNode holding this spell, so if two nodes
        /// share a spell, only the earlier one in _nodeInfos is used.
        /// </summary>
        private NodeInfo GetSpellNodeInfo(PlayerItemSpell spell)
        {
            for (int i = 0; i < _nodeInfos.Count; i++)
            {
                var node = _nodeInfos[i].Node as SkillTreeNode;
                if (node != null && node.Spell == spell)
                {
                    return _nodeInfos[i];
                }
            }
            return null;
        }

        public static SkillTreeSO DeepCloneInstance(SkillTreeSO template)
        {
            // Each node and link in the copy is replaced by its own instance of the template's
            // entry at the same index and then deep-cloned, so editing the copy leaves the
            // template asset unchanged.
            var cloned = Instantiate(template);
            for (int i = 0; i < cloned._nodeInfos.Count; i++)
            {
                cloned._nodeInfos[i].Node = Instantiate(template._nodeInfos[i].Node);
                cloned._nodeInfos[i].Node.DeepClone();
            }
            for (int i = 0; i < cloned._links.Count; i++)
            {
                cloned._links[i] = Instantiate(template._links[i]);
                cloned._links[i].DeepClone();
            }
            return cloned;
        }

        /// <summary>
        /// Only SkillTreeNode and SkillTreeStartNode can be created; any other T logs an error and
        /// returns null.
        /// </summary>
        protected override NodeBase CreateNodeInstance<T>()
        {
            if (typeof(T) == typeof(SkillTreeNode))
            {
                return ScriptableObjectNestable.CreateNestedInstance<T>(this, "Spell Node");
            }
            else if (typeof(T) == typeof(SkillTreeStartNode))
            {
                return ScriptableObjectNestable.CreateNestedInstance<T>(this, "Start Node");
            }
            else
            {
                Debug.LogError("Invalid type input for node creation.");
            }
            return null;
        }
    }
}
