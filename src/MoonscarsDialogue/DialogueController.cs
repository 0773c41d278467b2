/*
 * Runs dialogue trees and shows their lines above speaking units. RunDialogue deep-clones a tree
 * asset, subscribes to its completion and starts it. Line nodes inside the tree call ShowDialogue,
 * which spawns a view on the speaker's anchor and hands it the node's close callback, so closing
 * the view moves the tree on. When the tree finishes, the completion handler unsubscribes, clears
 * the running reference and destroys the clone. HostCoroutine lets non-MonoBehaviour code start
 * coroutines on this object.
 */
using System;
using System.Collections;
using UnityEngine;
using MoonscarsUI;


namespace MoonscarsDialogue
{
    public class DialogueController : Singleton<DialogueController>
    {
        /// <summary>
        /// The running clone, or null once its tree completes; a new RunDialogue call overwrites
        /// it.
        /// </summary>
        private DialogueDataSO _runningDialogue;

        [SerializeField] private DialogueView _dialoguePrefab;

        public DialogueDataSO DialogueInstance => _runningDialogue;


        public DialogueDataSO RunDialogue(DialogueDataSO dialogue)
        {
            // Nodes keep run state and event subscriptions, so the tree runs on its own copy and
            // the asset template stays untouched.
            DialogueDataSO dialogueInstance = DialogueDataSO.DeepCloneInstance(dialogue);
            // Subscribe before Run. A tree made only of gate nodes completes inside Run, and its
            // completion would otherwise be missed; such a tree returns null, as it is already over.
            dialogueInstance.OnDialogueTreeCompleted                   += OnDialogueTreeCompleted;
            _runningDialogue = dialogueInstance;
            dialogueInstance.Run                                         (this);

            return _runningDialogue;
        }

        public Coroutine HostCoroutine(IEnumerator coroutine) => StartCoroutine(coroutine);






        /// <summary>
        /// Unsubscribes first, so the destroyed clone keeps no reference back to this controller.
        /// </summary>
        private void OnDialogueTreeCompleted(DialogueDataSO dialogue)
        {
            dialogue.OnDialogueTreeCompleted -= OnDialogueTreeCompleted;
            _runningDialogue = null;

            Destroy(dialogue);
        }

        /// <summary>
        /// Resolves the speaker: the scene's player when isPlayer, otherwise a GUID lookup that is
        /// retried with the second FindUnit argument set to true. If no unit or no anchor is found,
        /// onDialogueClosed runs at once so the calling node still completes.
        /// </summary>
        public void ShowDialogue(string unitGUID, bool isPlayer, string textLine, Action onDialogueClosed)
        {
            Transform dialogueAnchor = null;
            UnitController targetUnit = null;

            if (isPlayer)
            {
                PlayerController player = SceneController.Instance.Player;
                if (player != null)
                {
                    targetUnit = player;
                }
            }
            else
            {
                UnitController unit = UnitsHandler.Instance.FindUnit(unitGUID);
                if (unit == null)
                {
                    unit = UnitsHandler.Instance.FindUnit(unitGUID, true);
                }


                if (unit != null)
                {
                    targetUnit = unit;
                }
            }


            if (targetUnit == null)
            {
                // The line is treated as closed at once so the tree keeps going.
                Debug.LogError($"{nameof(DialogueController)}::{nameof(ShowDialogue)}() - target unit not found");
                onDialogueClosed?.Invoke();
                return;
            }


            dialogueAnchor = targetUnit.DialoguePositionTransform;

            // Units with ENpcNames.None show no name.
            string npcName = targetUnit.NpcName == Constants.Localization.ENpcNames.None ?
                             string.Empty : Constants.Localization.NpcNameTerms[targetUnit.NpcName].ToLocalized();


            if (dialogueAnchor != null)
            {
                // Parented to the anchor with its local transform zeroed, so the view sits exactly
                // on the anchor and follows the unit.
                var dialogueView = Instantiate(_dialoguePrefab, dialogueAnchor);
                dialogueView.transform.localPosition = Vector3.zero;
                dialogueView.transform.localRotation = Quaternion.identity;

                dialogueView.SetText(textLine, npcName);
                dialogueView.OnClosed += onDialogueClosed;
            }
            else
            {
                Debug.LogWarning($"{nameof(DialogueController)}::{nameof(ShowDialogue)}() - " +
                    $"target dialogue position transform is null");

                onDialogueClosed?.Invoke();
            }
        }

        /// <summary>
        /// Registering here makes DialogueController.Instance usable, which DialogueNodeLine relies
        /// on.
        /// </summary>
        private void Awake()
        {
            RegisterSingleton(this);
        }
    }
}
