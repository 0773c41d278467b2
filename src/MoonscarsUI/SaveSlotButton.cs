/*
 * Shows one save slot in one of three states (empty, existing or corrupted) and relays its
 * button's click and selection as events that pass the slot itself. Init has to run before the
 * slot is shown or queried. It checks whether the named save exists, loads it, and fills in the
 * last save point name and the gold count, marking the slot corrupted when an existing save fails
 * to load. IsExisting and IsCorrupted stay false until Init runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    namespace MainMenu
    {
        /// <summary>
        /// Button with savefile info for main menu.
        /// </summary>
        public class SaveSlotButton : MonoBehaviour
        {
            [SerializeField] private ButtonExpanded _button;

            [SerializeField] private GameObject _emptySaveParent;
            [SerializeField] private GameObject _existingSaveParent;
            [SerializeField] private GameObject _corruptedSaveParent;

            [SerializeField] private TextMeshProUGUI _textLastSavePointName;
            [SerializeField] private TextMeshProUGUI _textGoldOwned;

            /// <summary>
            /// Key passed to the save system for both the existence check and the load.
            /// </summary>
            [SerializeField] private string _saveName = "SaveName";

            private bool _existing;
            private bool _corrupted;

            public event System.Action<SaveSlotButton> OnSlotClicked;
            public event System.Action<SaveSlotButton> OnSlotSelected;


            public string SaveName => _saveName;

            public bool IsExisting => _existing;

            public bool IsCorrupted => _corrupted;

            public ButtonExpanded Button => _button;


            public void Init()
            {
                // Reset first so a repeated Init does not keep a corrupted mark from an earlier
                // call.
                _corrupted = false;
                _existing = SaveSystem.SavesHandler.CheckSaveExists(_saveName);
                // Exactly one of the three state objects ends up active: empty or existing here,
                // with existing swapped for corrupted below when loading fails.
                _emptySaveParent.SetActive(!_existing);
                _existingSaveParent.SetActive(_existing);
                _corruptedSaveParent.SetActive(false);

                if (_existing)
                {
                    SaveSystem.SaveData data = SaveSystem.SavesHandler.Load(_saveName);
                    // A save that exists but loads as null counts as corrupted; IsExisting stays
                    // true, so callers must check IsCorrupted as well.
                    if (data == null)
                    {
                        Debug.LogWarning("CORRPUTED SAVE: " + _saveName);
                        _existingSaveParent.SetActive(false);
                        _corruptedSaveParent.SetActive(true);
                        _corrupted = true;
                    }
                    else
                    {
                        List<string> savePoints = data.WorldData.UnlockedSavePoints;
                        // The last unlocked save point is taken as the latest one. Example: ["A",
                        // "B"] gives "B", while an empty list gives null and an empty label.
                        string lastSavePointID = savePoints.Count > 0 ? savePoints[savePoints.Count - 1] : null;
                        if (string.IsNullOrEmpty(lastSavePointID))
                        {
                            _textLastSavePointName.text = string.Empty;
                        }
                        else
                        {
                            // An ID the save points database does not know also leaves the label
                            // empty.
                            SavePointsDatabaseSO.SavePointInfo? savePointInfo = AssetDatabaseSO.Instance.SavePointsDatabase.GetSavePointInfo(lastSavePointID);
                            if (savePointInfo != null)
                            {
                                _textLastSavePointName.text = savePointInfo.Value.NameLocalized;
                                _textLastSavePointName.SetLocalizedFont();
                            }
                            else
                            {
                                _textLastSavePointName.text = string.Empty;
                            }
                        }

                        // The gold shown is the CurrencyGoldOriginal value of the saved inventory,
                        // formatted with ToString.
                        int goldOwned = data.PlayerData.InventoryRepresentation.CurrencyGoldOriginal;
                        _textGoldOwned.text = goldOwned.ToString();
                        _textGoldOwned.SetLocalizedFont();
                    }
                }
            }

            public void Select()
            {
                _button.Select();
            }

            private void OnButtonClicked()
            {
                OnSlotClicked?.Invoke(this);
            }

            private void OnButtonSelected()
            {
                OnSlotSelected?.Invoke(this);
            }

            private void OnEnable()
            {
                _button.onClick.AddListener(OnButtonClicked);
                _button.OnSelected += OnButtonSelected;
            }

            private void OnDisable()
            {
                _button.onClick.RemoveListener(OnButtonClicked);
                _button.OnSelected -= OnButtonSelected;
            }
        }
    }
}
