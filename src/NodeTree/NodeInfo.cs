/*
 * Serializable record that pairs a node asset with its ID and a Vector2 position.
 */
using UnityEngine;

namespace NodeTree
{
    [System.Serializable]
    public class NodeInfo
    {
        // Variables
        public int ID = 0;
        public NodeBase Node;
        public Vector2 Position;
    }
}
