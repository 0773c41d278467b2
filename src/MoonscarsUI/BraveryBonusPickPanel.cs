/*
 * A modal panel for spending bravery points. While points remain, it fills each button from the
 * save's BraveryBonusesAvailableToLearn. Picking a bonus applies it, refreshes the panel, and
 * closes the panel when no points are left. While enabled, the panel holds a player-controls lock
 * and closes on cancel or inventory input. Enabling it may first show a one-time tutorial popup.
 */
using UnityEngine;
using TMPro;

namespace MoonscarsUI
{
    public class BraveryBonusPickPanel : UIView
    {
        [SerializeField] private BraveryBonusPickButton[] _buttons;
        [SerializeField] private TextMeshProUGUI _pointsLeftText;

        [Header("SFX")]
        [SerializeField] private AudioUIDictionarySO.ESoundType _openSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _closeSound;
        [SerializeField] private AudioUIDictionarySO.ESoundType _braveryPickSound;

        private const string k_pointsLeftFormat = "UI/BraveryPanel/PointsLeft";
        private const string k_pointsZeroLeftText = "UI/BraveryPanel/PointsLeftZero";

        private void Init()
        {
            int pointsLeft = SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryPointsLeftToUse;

            // Zero uses its own text instead of the format. For example, 3 points left fills the
            // format with 3.
            _pointsLeftText.text = pointsLeft == 0 ? k_pointsZeroLeftText.ToLocalized() : string.Format(k_pointsLeftFormat.ToLocalized(), pointsLeft);
            _pointsLeftText.SetLocalizedFont();

            if (pointsLeft > 0)
            {
                var bonuses = SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryBonusesAvailableToLearn;

                // Button i shows entry i of the available list, so that list needs at least as
                // many entries as there are buttons.
                for (int i = 0; i < _buttons.Length; i++)
                {
                    _buttons[i].gameObject.SetActive(true);
                    _buttons[i].Init(bonuses[i]);
                }

                // Running this on every refresh also moves selection back to the first button
                // after a pick.
                _buttons[0].Select();
            }
            else
            {
                for (int i = 0; i < _buttons.Length; i++)
                    _buttons[i].gameObject.SetActive(false);
            }
        }

        private void OnBonusPicked(BraveryBonusPickButton button)
        {
            SaveSystem.SaveData saveData = SaveSystem.SavesHandler.ActiveSave;

            // Index is the bonus's database index, not the button's position in the panel.
            saveData.BraveryData.ApplyBonus(button.Index);

            // Init runs after the save changes, so the counter and the choices show the new state.
            Init();

            UISoundPlayer.PlayUISound(_braveryPickSound);

            if (SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryPointsLeftToUse == 0)
                Hide();
        }

        private void OnCancelInput()
        {
            // The press is ignored while a popup is open or input is locked, so the panel does not
            // close behind a popup.
            if (GenericPopupWindow.IsAnyActive || Singleton<ScreenUIController>.Instance.IsInputDisabled)
                return;

            Hide();
        }

        protected override void Awake()
        {
            base.Awake();

            // These subscriptions are made in Awake, once for the panel's lifetime, unlike the
            // input handlers, which follow enable and disable.
            for (int i = 0; i < _buttons.Length; i++)
                _buttons[i].OnPressed += OnBonusPicked;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Paired with ReleaseLockControlsDelayed in OnDisable.
            Singleton<PlayerInputFacade>.Instance.RetainLockControls();

            Init();

            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnCancelInput;
            Singleton<PlayerInputNewUI>.Instance.OnInventoryPressed += OnCancelInput;

            UISoundPlayer.PlayUISound(_openSound);

            SaveSystem.SaveData saveData = SaveSystem.SavesHandler.ActiveSave;

            // spitemoon threat tutorial and bravery bonus
            if (!saveData.WorldData.TutorialSpiteMoonThreatShowed && 
                saveData.PlayerData.TutorialGravesShowed &&
                saveData.BraveryData.BraveryLevel >= AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerBraveryLevelRequired && 
                Singleton<SceneController>.Instance.GetFlagsForFirstMoonhungerValidated())
            {
                // The flag is set before the popup appears, so the tutorial shows once even if the
                // panel is reopened before the popup closes.
                saveData.WorldData.TutorialSpiteMoonThreatShowed = true;

                Singleton<ScreenUIController>.Instance.DisableInputTemporarily(Constants.UI.InputLockTimeGeneric, () =>
                {
                    // Init runs again after the popup, so the panel refreshes and the first button
                    // is selected again.
                    Singleton<ScreenUIController>.Instance.TutorialUIController.ShowPopupSpiteMoonThreat(() => { Init(); });
                });
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnCancelInput;
            Singleton<PlayerInputNewUI>.Instance.OnInventoryPressed -= OnCancelInput;

            Singleton<PlayerInputFacade>.Instance.ReleaseLockControlsDelayed();

            UISoundPlayer.PlayUISound(_closeSound);
        }
    }
}
