/*
 * Nested asset that joins two nodes of a tree by storing their IDs. IsNodeLinked is true when the
 * given node sits at either end.
 */
using UnityEngine;

namespace NodeTree
{
    public class LinkBase : ScriptableObjectNestable
    {
        // Methods
        public bool IsNodeLinked(NodeInfo node)
        {
            return NodeStartID == node.ID || NodeEndID == node.ID;
        }

        // Properties
        public virtual NodeTreeBase ParentTree { get; set; }

        //Variables
        public int NodeStartID = 0;
        public int NodeEndID = 0;
    }
}
