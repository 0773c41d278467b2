/*
 * Root menu shown at a save point. Show(guid) passes the current save point GUID to the category
 * controller, the reinforce panel and the picker, fills in the header, then shows the view behind
 * a black-screen fade-in. Child panels raise events for learning spells, teleporting and
 * regenerating the special; each event closes this panel with a matching fade. While the panel is
 * enabled it holds a player-control lock and listens for cancel, and disabling it releases both.
 * Start shows a tutorial popup the first time a save opens the panel.
 */
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class SavePointPanel : UIView
    {
        [SerializeField]
        private SavePointPanelCategoryController _categoryController;

        [SerializeField]
        private SavePointReinforcePanel _reinforcePanel;

        [SerializeField]
        private SavePointLearnSpellsPanel _learnSpellsPanel;

        [SerializeField]
        private SavePointPickerController _savePointPicker;

        [SerializeField]
        private SavePointMoonhungerPanel _moonhungerPanel;

        [SerializeField]
        private SavePointRegenerateSpecialPanel _regenerateSpecialPanel;

        [Space]
        [SerializeField]
        private TextMeshProUGUI _headerText;

        [Space]
        [SerializeField]
        private float _fadeInDuration = 0.5f;

        [SerializeField]
        private float _fadeOutDuration = 0.5f;

        [Header("SFX")]
        [SerializeField]
        private AudioUIDictionarySO.ESoundType _openSound;

        [SerializeField]
        private AudioUIDictionarySO.ESoundType _closeSound;


        // state
        private string _currentSaveGUID;


        // const
        private const string k_savePointHeader = "UI/SavePointPanel/Header";



        /// <summary>
        /// A null GUID keeps the previously stored one, so the panel can be reopened for the last
        /// save point.
        /// </summary>
        public void Show(string currentSavePointGUID)
        {
            if (currentSavePointGUID != null)
            {
                _currentSaveGUID = currentSavePointGUID;
            }

            // The GUID is set on the children before the view is shown, so children that read it
            // when they become active see the new value.
            _categoryController.CurrentSavePointGUID = _currentSaveGUID;
            _reinforcePanel.CurrentSavePointGUID = _currentSaveGUID;
            _savePointPicker.CurrentSavePointGUID = _currentSaveGUID;

            var savePointInfo = AssetDatabaseSO.Instance.SavePointsDatabase.GetSavePointInfo(_currentSaveGUID);
            // GetSavePointInfo returns a nullable value; if the database has no entry for the
            // GUID, .Value throws here.
            _headerText.text = string.Format(k_savePointHeader.ToLocalized(), savePointInfo.Value.NameLocalized);
            _headerText.SetLocalizedFont();

            Show(false);
        }


        public override void Show(bool instant = false)
        {
            base.Show(instant);

            // The black-screen fade-in runs alongside the base show, with the loading lock set.
            ScreenUIController.Instance.BlackScreenController.FadeIn(_fadeInDuration, Color.black, loadingLock: true);
        }


        public override void Hide(bool instant = false)
        {
            base.Hide(instant);
        }

        public void HideWithFade()
        {
            Hide();
            // The fade-out uses unscaled time, so it still finishes if the game is paused.
            ScreenUIController.Instance.BlackScreenController.FadeOut(_fadeOutDuration, useUnscaledTime: true, loadingLock: true);
        }


        private void OnPressedLearningSpells()
        {
            HideWithFade();
            ScreenUIController.Instance.ShowCharacterScreenLearnSpells();
        }


        private void OnPlayerTeleporting()
        {
            // Unlike HideWithFade, the black screen stays up and fades out only when loading
            // stops, which covers the teleport load.
            Hide(instant: false);
            ScreenUIController.Instance.BlackScreenController.FadeOutWhenLoadingStops(_fadeOutDuration, loadingLock: true);
        }


        private void OnRegeneratingSpecial()
        {
            HideWithFade();
        }


        /// <summary>
        /// Cancel is ignored while a popup is open or UI input is disabled. If the picker is
        /// showing a group, cancel closes just that group; otherwise it closes the whole panel.
        /// </summary>
        private void OnCancelInput()
        {
            if (GenericPopupWindow.IsAnyActive)
            {
                return;
            }
            if (ScreenUIController.Instance.IsInputDisabled)
            {
                return;
            }
            if (_savePointPicker.IsViewingGroup)
            {
                _savePointPicker.CloseGroup();
                return;
            }

            HideWithFade();
        }


        protected override void Awake()
        {
            base.Awake();

            _learnSpellsPanel.OnOpeningSpellLearningScreen += OnPressedLearningSpells;
            _savePointPicker.OnTeleporting += OnPlayerTeleporting;
            _regenerateSpecialPanel.OnOpeningSpecialRegenerationScreen += OnRegeneratingSpecial;
        }


        private void Start()
        {
            var save = SaveSystem.SavesHandler.ActiveSave;
            // The flag is set before the popup is scheduled, so the tutorial shows once per save.
            // Input is disabled for the generic lock time first, and focus moves to the first
            // category only after the popup is dismissed.
            if (!save.WorldData.TutorialSavePointFirstTimeOpened)
            {
                save.WorldData.TutorialSavePointFirstTimeOpened = true;
                ScreenUIController.Instance.DisableInputTemporarily(Constants.UI.InputLockTimeGeneric, () =>
                {
                    ScreenUIController.Instance.TutorialUIController.ShowPopupSavepoint(() =>
                    {
                        _categoryController.SelectFirst();
                    });
                });
            }
        }


        private void OnDestroy()
        {
            _learnSpellsPanel.OnOpeningSpellLearningScreen -= OnPressedLearningSpells;
            _savePointPicker.OnTeleporting -= OnPlayerTeleporting;
            _regenerateSpecialPanel.OnOpeningSpecialRegenerationScreen -= OnRegeneratingSpecial;
        }


        protected override void OnEnable()
        {
            base.OnEnable();

            // The control lock retained here is released in OnDisable, so each enable and disable
            // must come in pairs.
            PlayerInputFacade.Instance.RetainLockControls();
            PlayerInputNewUI.Instance.OnCancelPressed += OnCancelInput;

            UISoundPlayer.PlayUISound(_openSound);
        }


        protected override void OnDisable()
        {
            base.OnDisable();

            PlayerInputNewUI.Instance.OnCancelPressed -= OnCancelInput;
            PlayerInputFacade.Instance.ReleaseLockControlsDelayed();

            UISoundPlayer.PlayUISound(_closeSound);
        }


        private void Update()
        {
        }
    }
}
