/*
 * Starts a dialogue and waits for it to finish. DialogueController returns a running copy of the
 * tree, and the node completes when that copy raises OnDialogueTreeCompleted.
 */
using MoonscarsDialogue;
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_StartDialogue : EventBase
    {
        [SerializeField]
        private DialogueDataSO _dialogueTree;

        /// <summary>
        /// Holds the copy so the handler can unsubscribe from the same instance it subscribed to.
        /// </summary>
        private DialogueDataSO _clone;

        public override string WindowLabel => "Start Dialogue";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            if (_dialogueTree != null)
            {
                _clone = Singleton<DialogueController>.Instance.RunDialogue(_dialogueTree);
                // A null return is treated as a dialogue that ended when it started, so the node
                // completes right away. A missing tree also completes after logging an error.
                if (_clone != null)
                {
                    _clone.OnDialogueTreeCompleted += OnDialogueCompleted;
                }
                else
                {
                    Debug.LogWarning("Dialogue over when started.");
                    CompleteEvent();
                }
            }
            else
            {
                Debug.LogError($"Event_General_StartDialogue::Run() - null dialogue");
                CompleteEvent();
            }
        }

        private void OnDialogueCompleted(DialogueDataSO dialogue)
        {
            _clone.OnDialogueTreeCompleted -= OnDialogueCompleted;
            
            CompleteEvent();
        }
    }
}
