/*
 * Wraps a button as an options row. A click is passed on as OnSubmitted, and the button's select
 * and deselect events drive the highlight and the row's OnSelected event. Listeners are added in
 * OnEnable and removed in OnDisable, so enabling the row again does not add them twice.
 */
using System;
using UnityEngine;

namespace MoonscarsUI
{
    public class OptionsElementButton : OptionsElement
    {
        public event Action OnSubmitted;

        [SerializeField] private ButtonExpanded _button;


        private void OnButtonSubmit()
        {
            OnSubmitted?.Invoke();
        }

        private void OnButtonSelected()
        {
            SetHighlighted(true);
            RaiseOnSelectEvent();
        }

        private void OnButtonDeselected()
        {
            SetHighlighted(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _button.onClick.AddListener(OnButtonSubmit);
            _button.OnSelected += OnButtonSelected;
            _button.OnDeselected += OnButtonDeselected;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _button.onClick.RemoveListener(OnButtonSubmit);
            _button.OnSelected -= OnButtonSelected;
            _button.OnDeselected -= OnButtonDeselected;
        }
    }
}
