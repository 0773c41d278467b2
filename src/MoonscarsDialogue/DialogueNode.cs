/*
 * A base node that acts as a gate: Run completes it at once, raising OnCompleted synchronously.
 * Subclasses override Run to finish later through CompleteDialogueNode. Neither flag is reset in
 * this code.
 */
using System;
using UnityEngine;


namespace MoonscarsDialogue
{
    public class DialogueNode : NodeTree.NodeBase
    {
        public event Action<DialogueNode> OnCompleted;


        protected bool _running;
        protected bool _completed;
        


        public virtual string WindowLabel => "GATE";

        public bool Running => _running;
        public bool Completed => _completed;


        public virtual void Run(DialogueDataSO dialogueTree, DialogueController runner)
        {
            _running = true;

            CompleteDialogueNode();
        }

        protected virtual void CompleteDialogueNode()
        {
            _completed = true;

            OnCompleted?.Invoke(this);
        }
    }

}
