/*
 * Abstract ScriptableObject holding a graph of nodes and directed links. Nodes are wrapped in
 * NodeInfo records with random nonzero IDs, and links refer to those IDs rather than to objects.
 * Nodes and links are created as nested assets through overridable factory methods. Deleting a
 * node first deletes every link touching it, then removes the record and destroys the node asset.
 * A starting node ID of 0 means "none", which generated IDs can never take. When the tree is
 * destroyed, all nodes and any remaining links are torn down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NodeTree
{
    public abstract class NodeTreeBase : ScriptableObject
    {
        // Variables
        [SerializeField]
        protected int _startingNodeID;
        [SerializeField]
        protected List<NodeInfo> _nodeInfos = new List<NodeInfo>();
        [SerializeField]
        protected List<LinkBase> _links = new List<LinkBase>();

        /// <summary>
        /// Not assigned in this class.
        /// </summary>
        protected NodeInfo _activeNode;

        // Properties
        public List<NodeInfo> Nodes
        {
            get
            {
                return _nodeInfos;
            }
        }
        public List<LinkBase> Links
        {
            get
            {
                return _links;
            }
        }

        public int StartingNodeID
        {
            get
            {
                return _startingNodeID;
            }
        }

        public NodeInfo ActiveNode
        {
            get
            {
                return _activeNode;
            }
        }

        // Methods
        public NodeInfo GetNodeInfo(int id)
        {
            // Linear search by ID that returns the first match, or null when none matches.
            for (int i = 0; i < _nodeInfos.Count; ++i)
            {
                if (_nodeInfos[i].ID == id)
                {
                    return _nodeInfos[i];
                }
            }

            return null;
        }
        /// <summary>
        /// Finds the record wrapping the given node asset by reference, or returns null.
        /// </summary>
        public NodeInfo GetNodeInfo(NodeBase node)
        {
            for (int i = 0; i < _nodeInfos.Count; ++i)
            {
                if (_nodeInfos[i].Node == node)
                {
                    return _nodeInfos[i];
                }
            }

            return null;
        }

        public virtual void SetStartingNode(NodeInfo nodeInfo)
        {
            // Null is accepted and resets the start to 0, meaning no starting node. A record that
            // belongs to another tree is rejected with an error.
            if (nodeInfo == null || _nodeInfos.Contains(nodeInfo))
            {
                _startingNodeID = nodeInfo != null ? nodeInfo.ID : 0;
                SetIsDirty();
            }
            else
            {
                Debug.LogError("Can't assign starting node");
            }
        }

        public virtual NodeInfo GetStartingNode()
        {
            // A stored ID with no matching record logs a warning and returns null, like the unset
            // case.
            if (_startingNodeID == 0)
                return null;

            for (int i = 0; i < _nodeInfos.Count; ++i)
            {
                if (_nodeInfos[i].ID == _startingNodeID)
                    return _nodeInfos[i];
            }

            Debug.LogWarning("NodeTree: no Node with ID of starting node");
            return null;
        }

        public virtual NodeInfo CreateNewNode<T>(Vector2 position) where T : NodeBase
        {
            NodeInfo newNodeInfo = new NodeInfo();

            // The nested asset comes from the overridable CreateNodeInstance, and the tree is
            // assigned as its parent before the record is stored.
            newNodeInfo.Node = CreateNodeInstance<T>();
            newNodeInfo.Node.ParentTree = this;
            newNodeInfo.Position = position;
            newNodeInfo.ID = GenerateUnusedNodeID();

            _nodeInfos.Add(newNodeInfo);

            SetIsDirty();

            return newNodeInfo;
        }

        protected virtual NodeBase CreateNodeInstance<T>() where T : NodeBase
        {
            // Creates a nested NodeBase named "New Node" under this tree; subclasses can override
            // this method.
            return ScriptableObjectNestable.CreateNestedInstance<NodeBase>(this, "New Node");
        }

        public virtual void DeleteNode(NodeBase target)
        {
            // Deletes only the first record wrapping the target, and does nothing if no record
            // wraps it.
            for (int i = 0; i < _nodeInfos.Count; ++i)
            {
                if (_nodeInfos[i].Node == target)
                {
                    DeleteNode(_nodeInfos[i]);
                    return;
                }
            }
        }
        public virtual void DeleteNode(NodeInfo target)
        {
            // Direction 0 collects both incoming and outgoing links, so no link is left pointing
            // at a removed ID.
            List<LinkBase> deleteLinks = GetConnectedLinks(target, 0);
            for (int i = 0; i < deleteLinks.Count; ++i)
            {
                DeleteLink(deleteLinks[i]);
            }

            _nodeInfos.Remove(target);

            // Destroys the node's nested asset after its record is gone from the list.
            target.Node.DeleteNestable();
        }

        public List<LinkBase> GetConnectedLinks(NodeInfo nodeInfo, int direction = 1)
        {
            List<LinkBase> outputList = new List<LinkBase>();
            for (int i = 0; i < _links.Count; ++i)
            {
                // Direction -1 returns only links ending at the node, 1 (the default) only links
                // starting there, and 0 both. Because of else-if, a link from a node to itself is
                // added once.
                if (direction <= 0 && _links[i].NodeEndID == nodeInfo.ID)
                {
                    outputList.Add(_links[i]);
                }
                else if (direction >= 0 && _links[i].NodeStartID == nodeInfo.ID)
                {
                    outputList.Add(_links[i]);
                }
            }
            return outputList;
        }
        public virtual LinkBase CreateNewLink(NodeInfo source, NodeInfo target)
        {
            LinkBase newLinkInstance = CreateLinkInstance();
            // Links store node IDs, so they stay valid if NodeInfo records are replaced but keep
            // the same ID.
            newLinkInstance.NodeStartID = source.ID;
            newLinkInstance.NodeEndID = target.ID;
            _links.Add(newLinkInstance);

            SetIsDirty();

            return newLinkInstance;
        }

        protected virtual LinkBase CreateLinkInstance()
        {
            return ScriptableObjectNestable.CreateNestedInstance<LinkBase>(this, "Link");
        }

        /// <summary>
        /// Removes the link from the list before destroying its nested asset.
        /// </summary>
        public virtual void DeleteLink(LinkBase target)
        {
            _links.Remove(target);
            target.DeleteNestable();
        }

        public void SetIsDirty()
        {
        }

        /// <summary>
        /// Draws random IDs until one matches no existing record. Next's upper bound is exclusive,
        /// so IDs range from 1 to Int32.MaxValue - 1 and never equal 0.
        /// </summary>
        private int GenerateUnusedNodeID()
        {
            int index = 0;
            int ID;

            int nodeCount = _nodeInfos.Count;

            System.Random rand = new System.Random();

            bool isUsed = false;
            do
            {
                isUsed = false;
                ID = rand.Next(1, Int32.MaxValue);
                for (index = 0; index < nodeCount && isUsed == false; ++index)
                {
                    isUsed = _nodeInfos[index].ID == ID;
                }
            } while (isUsed);

            return ID;
        }

        protected virtual void OnDestroy()
        {
            // Iterates backwards because DeleteNode removes the current record from _nodeInfos.
            for (int i = _nodeInfos.Count - 1; i >= 0; --i)
            {
                DeleteNode(_nodeInfos[i]);

            }
            // Links touching nodes were already removed above, so this destroys only those still
            // in the list.
            for (int i = 0; i < _links.Count; ++i)
            {
                _links[i].DeleteNestable();
            }
        }
    }
}
