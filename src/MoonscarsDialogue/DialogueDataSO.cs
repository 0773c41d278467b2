/*
 * Holds a dialogue graph and walks it one node at a time. Run starts at the tree's starting node.
 * When a node raises OnCompleted, the first outgoing transition whose Validate passes picks the
 * next node. If no transition passes, OnDialogueTreeCompleted fires. DeepCloneInstance builds the
 * runtime copy the controller runs, and the two Create overrides make nested node and link objects
 * when the graph is edited.
 */
using System;
using UnityEngine;


namespace MoonscarsDialogue
{
    [CreateAssetMenu (fileName = "Dialogue Tree - New", menuName = "Dialogue System/Dialogue Tree")]
    public class DialogueDataSO : NodeTree.NodeTreeBase
    {
        public event Action<DialogueDataSO> OnDialogueTreeCompleted;

        private DialogueController _runner;

        private DialogueNode _activeDialogueNode;


        public void Run(DialogueController runner)
        {
            _runner = runner;

            // The cast requires the starting node to be a DialogueNode, otherwise it throws
            // InvalidCastException.
            DialogueNode dialogueLine = (DialogueNode)GetStartingNode().Node;
            RunDialogueNode(dialogueLine);
        }



        private void RunDialogueNode(DialogueNode dialogueNode)
        {
            _activeDialogueNode = dialogueNode;

            // Subscribes before Run because a gate node completes inside Run. A chain of gate
            // nodes therefore runs as nested calls, one stack level per node.
            dialogueNode.OnCompleted += OnDialogueNodeCompleted;
            dialogueNode.Run(this, _runner);
        }


        private void OnDialogueNodeCompleted(DialogueNode dialogueNode)
        {
            _activeDialogueNode = null;
            dialogueNode.OnCompleted -= OnDialogueNodeCompleted;

            CheckAndRunNextNode(dialogueNode);
        }

        /// <summary>
        /// Links are tried in list order, so order sets priority. If transitions 0 and 1 both
        /// validate, only transition 0's end node runs.
        /// </summary>
        private void CheckAndRunNextNode(DialogueNode previusNode)
        {
            var nodeInfo = GetNodeInfo(previusNode);
            var connectedTransitions = GetConnectedLinks(nodeInfo);

            for (int i = 0; i < connectedTransitions.Count; i++)
            {
                DialogueTransition transition = (DialogueTransition)connectedTransitions[i];

                if (transition.Validate())
                {
                    DialogueNode nextLine = (DialogueNode)GetNodeInfo(transition.NodeEndID).Node;

                    RunDialogueNode(nextLine);
                    return;
                }
            }

            //  if we couldn't find valid transition, we call end of dialogue
            OnDialogueTreeCompleted?.Invoke(this);
            
            Debug.Log($"Dialogue {this.name} ended.");
        }



        public static DialogueDataSO DeepCloneInstance(DialogueDataSO template)
        {
            // Instantiate copies the tree, but the copied lists still reference the template's
            // nodes and links. The loops below replace each entry with its own copy, matched by
            // index.
            DialogueDataSO instance = Instantiate(template);

            for (int i = 0; i < instance._nodeInfos.Count; i++)
            {
                instance._nodeInfos[i].Node = Instantiate(template._nodeInfos[i].Node);
                instance._nodeInfos[i].Node.DeepClone();
            }

            for (int i = 0; i < instance._links.Count; i++)
            {
                instance._links[i] = Instantiate(template._links[i]);
                ((DialogueTransition)instance._links[i]).DeepClone(instance);
            }


            return instance;
        }



        /// <summary>
        /// Only DialogueNode and DialogueNodeLine are supported; any other type logs an error and
        /// returns null.
        /// </summary>
        protected override NodeTree.NodeBase CreateNodeInstance<T>()
        {
            if (typeof(T) == typeof(DialogueNode))
            {
                return ScriptableObjectNestable.CreateNestedInstance<T>(this, "Base Node");
            }
            else if (typeof(T) == typeof(DialogueNodeLine))
            {
                return ScriptableObjectNestable.CreateNestedInstance<T>(this, "Dialogue Line");
            }

            Debug.LogError($"Invalid type input for node creation.");
            return null;
        }

        protected override NodeTree.LinkBase CreateLinkInstance()
        {
            return ScriptableObjectNestable.CreateNestedInstance<DialogueTransition>(this, "Transition");
        }
    }

}
