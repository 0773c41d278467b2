/*
 * Nested asset base for tree nodes, holding a reference to its owning tree.
 */
using UnityEngine;

namespace NodeTree
{
    [System.Serializable]
    public class NodeBase : ScriptableObjectNestable
    {
        // Properties
        public virtual NodeTreeBase ParentTree { get; set; }
    }
}
