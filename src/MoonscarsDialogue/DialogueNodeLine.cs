/*
 * A node that shows one localized line above the player or a unit found by GUID. It can also play
 * a grunt, and it always plays the skip-line sound. The node completes only when the view's close
 * callback reaches CompleteDialogueNode.
 */
using I2.Loc;
using UnityEngine;
using MoonscarsUI;


namespace MoonscarsDialogue
{
    public class DialogueNodeLine : DialogueNode
    {
        [SerializeField] private bool _targetingPlayer = true;
        [SerializeField] private string _targetUnitGUID;
        
        [SerializeField, Multiline] private string _spokenTerm;
        [SerializeField, TermsPopup()] private string _popupTerm;
        
        [SerializeField] private DialogueGruntsSO.EGruntType _gruntSound;

        public bool TargetingPlayer => _targetingPlayer;
        
        /// <summary>
        /// Text typed into _spokenTerm wins; when it is empty, the term picked from the popup is
        /// used.
        /// </summary>
        public string SpokenTerm => string.IsNullOrEmpty(_spokenTerm) ? _popupTerm : _spokenTerm;
        public string GUID => _targetUnitGUID;



        public override void Run(DialogueDataSO dialogueTree, DialogueController runner)
        {
            _running = true;

            // If ShowDialogue finds no target, it calls OnDialogueViewClosed at once. The node
            // then completes, and the next node may start, before the sounds below play.
            DialogueController.Instance.ShowDialogue(_targetUnitGUID, _targetingPlayer, GetOutputTextLocalized(), OnDialogueViewClosed);
            if (_gruntSound != DialogueGruntsSO.EGruntType.None)
            {
                string gruntSoundID = AssetDatabaseSO.Instance.DialogueGrunts.GetSoundID(_gruntSound);

                if (gruntSoundID != null)
                {
                    AudioController.Play(gruntSoundID);
                }
                else
                {
                    Debug.LogError($"DialogueNodeLine::Run() - null soundID for grunt type: {_gruntSound}");
                }
            }

            AudioController.Play(AssetDatabaseSO.Instance.DialogueSkipLineAudioId);
        }

        private void OnDialogueViewClosed()
        {
            CompleteDialogueNode();
        }


        /// <summary>
        /// When the translation lookup returns null, the raw _spokenTerm text is returned instead.
        /// </summary>
        public string GetOutputTextLocalized()
        {
            string outputText = LocalizationManager.GetTermTranslation(SpokenTerm);
            return outputText ?? _spokenTerm;
        }
    }
}
