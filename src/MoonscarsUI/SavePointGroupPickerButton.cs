/*
 * A button that stands for a group of save points in the picker. Init stores the group info and
 * shows the group's localized name. Awake forwards the underlying button's click and selection as
 * events that carry this button, and OnDestroy removes those handlers.
 */
using MoonscarsUI;
using System;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class SavePointGroupPickerButton : SavePointPickerButtonBase
    {
        public event Action<SavePointGroupPickerButton> OnButtonClickedAction;
        public event Action<SavePointGroupPickerButton> OnButtonSelectedAction;

        public SavePointsDatabaseSO.SavePointGroupInfo SavePointGroupInfo { get; private set; }

        /// <summary>
        /// Call this before listeners read SavePointGroupInfo; the label text comes from localizing
        /// the GroupName key.
        /// </summary>
        public void Init(SavePointsDatabaseSO.SavePointGroupInfo savePointGroupInfo)
        {
            SavePointGroupInfo = savePointGroupInfo;
            _label.text = savePointGroupInfo.GroupName.ToLocalized();
            _label.SetLocalizedFont();
        }

        private void OnButtonClicked()
        {
            // Passes itself, so one handler can serve every group button and read the clicked
            // button's SavePointGroupInfo.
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
