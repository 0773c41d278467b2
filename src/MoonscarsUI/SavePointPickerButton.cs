/*
 * Button for a single save point in the travel picker. Init looks up the GUID in the save point
 * database and shows its localized name; for an unknown GUID it logs an error and returns false so
 * the caller can drop the button. MarkAsCurrentSave recolors the label, and the underlying
 * button's click and selection are forwarded as events that carry this button.
 */
using MoonscarsUI;
using System;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class SavePointPickerButton : SavePointPickerButtonBase
    {
        [SerializeField]
        private Color _thisSavePointColor;

        public event Action<SavePointPickerButton> OnButtonClickedAction;
        public event Action<SavePointPickerButton> OnButtonSelectedAction;

        public SavePointsDatabaseSO.SavePointInfo SavePointInfo { get; private set; }

        /// <summary>
        /// Returns false without touching SavePointInfo or the label when the GUID has no entry, so
        /// those keep their earlier values.
        /// </summary>
        public bool Init(string guid)
        {
            var savePointInfo = AssetDatabaseSO.Instance.SavePointsDatabase.GetSavePointInfo(guid);
            if (!savePointInfo.HasValue)
            {
                Debug.LogError("SavePointPickerButton::Init() - no info found for provided guid");
                return false;
            }
            SavePointInfo = savePointInfo.Value;
            _label.text = SavePointInfo.NameLocalized;
            _label.SetLocalizedFont();
            return true;
        }


        public void MarkAsCurrentSave()
        {
            // Nothing in this class resets the color, so the mark stays for the life of the
            // button.
            _label.color = _thisSavePointColor;
        }

        private void OnButtonClicked()
        {
            // Passes itself, so a listener can read the chosen SavePointInfo.
            OnButtonClickedAction?.Invoke(this);
        }

        private void OnButtonSelected()
        {
            OnButtonSelectedAction?.Invoke(this);
        }

        private void Awake()
        {
            _button.onClick.AddListener(OnButtonClicked);
            _button.OnSelected += OnButtonSelected;
        }

        private void OnDestroy()
        {
            _button.onClick.RemoveListener(OnButtonClicked);
            _button.OnSelected -= OnButtonSelected;
        }
    }
}
