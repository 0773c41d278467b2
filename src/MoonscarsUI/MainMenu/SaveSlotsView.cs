/*
 * Runs the save-slot menu. Each SaveSlotButton reports clicks and selection to this view, which
 * loads an existing non-corrupted slot, offers a new-game popup for an empty slot, and lets the
 * alternate input delete the selected existing slot. Handlers are attached in OnEnable and
 * detached in OnDisable, so slot and input events reach the view only while it is enabled. A flag
 * shared by the popup callbacks and the click handler drops the one slot click that follows a
 * confirmed popup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MoonscarsUI.MainMenu
{
    public class SaveSlotsView : UIView
    {
        [SerializeField] private SaveSlotButton[] _saveSlots;
        [SerializeField] private GameObject _hintDelete;

        /// <summary>
        /// Written only by OnSaveSlotSelected, so the delete path always acts on the last slot that
        /// received selection.
        /// </summary>
        private SaveSlotButton _selectedSlot;
        private bool _ignoreNextSubmit;

        private void InitButtons()
        {
            for (var i = 0; i < _saveSlots.Length; i++)
            {
                _saveSlots[i].Init();
            }
        }

        private void OnSaveSlotClicked(SaveSlotButton slot)
        {
            // Consumes the flag after a single swallowed click, so only that one click is dropped.
            if (_ignoreNextSubmit)
            {
                _ignoreNextSubmit = false;
                return;
            }

            // If save slot doesn't exist, see if we can create new game
            if (!slot.IsExisting)
            {
                // The confirm callback stores the slot's name as the current SaveName and creates
                // new save data before loading RootScene; cancel returns focus to the stored
                // selectable.
                Singleton<MainMenuController>.Instance.ShowPopup(MainMenuController.EPopupType.NewGame, () =>
                {
                    _ignoreNextSubmit = true;
                    SaveSystem.SavesHandler.SaveName = slot.SaveName;
                    SaveSystem.SavesHandler.CreateNewSaveData(slot.SaveName);
                    SceneManager.LoadScene("RootScene");
                }, () =>
                {
                    SelectableOverride.Select();
                });
                return;
            }

            // Else just load game if slot isn't corrupted
            if (!slot.IsCorrupted)
            {
                SaveSystem.SavesHandler.SaveName = slot.SaveName;
                SceneManager.LoadScene("RootScene");
            }
        }

        private void OnSaveSlotSelected(SaveSlotButton slot)
        {
            _overrideSelectable = slot.Button;
            // The delete hint appears only for existing slots, matching the IsExisting check in
            // OnInputAlternate.
            _hintDelete.SetActive(slot.IsExisting);
            _selectedSlot = slot;
        }

        private void OnInputCancel()
        {
            // Ignore input if popup is active
            if (GenericPopupWindow.IsAnyActive)
                return;

            Hide(false);
        }

        private void OnInputAlternate()
        {
            // Ignore input if popup is active
            if (GenericPopupWindow.IsAnyActive)
                return;

            // An empty slot has nothing to delete, so no popup is shown.
            if (!_selectedSlot.IsExisting)
                return;

            Singleton<MainMenuController>.Instance.ShowPopup(
                MainMenuController.EPopupType.DeleteSave,
                () =>
                {
                    _ignoreNextSubmit = true;
                    SaveSystem.SavesHandler.Delete(_selectedSlot.SaveName);
                    // Every slot is re-initialised after the delete, not only the deleted one.
                    InitButtons();

                    SelectableOverride.Select();
                },
                () =>
                {
                    SelectableOverride.Select();
                });
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnInputCancel;
            Singleton<PlayerInputNewUI>.Instance.OnAlternatePressed += OnInputAlternate;

            for (var i = 0; i < _saveSlots.Length; i++)
            {
                _saveSlots[i].OnSlotClicked += OnSaveSlotClicked;
                _saveSlots[i].OnSlotSelected += OnSaveSlotSelected;
            }

            // Init runs on every enable, after the slot events are subscribed.
            InitButtons();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnInputCancel;
            Singleton<PlayerInputNewUI>.Instance.OnAlternatePressed -= OnInputAlternate;

            for (var i = 0; i < _saveSlots.Length; i++)
            {
                _saveSlots[i].OnSlotClicked -= OnSaveSlotClicked;
                _saveSlots[i].OnSlotSelected -= OnSaveSlotSelected;
            }
            // The hint is hidden so it does not remain visible while the view is disabled.
            _hintDelete.SetActive(false);
        }
    }
}
