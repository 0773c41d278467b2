/*
 * Collects ButtonItemPickable children and re-raises their pick, select and click events as its
 * own, so a panel subscribes once instead of once per button. Registration order decides
 * GetButtonIndex and which button SelectFirst focuses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoonscarsUI
{
    public class ButtonItemPickableGroup : MonoBehaviour
    {
        public event System.Action<ButtonItemPickable> OnButtonItemPicked;
        public event System.Action<ButtonItemPickable> OnButtonItemSelected;
        public event System.Action<ButtonItemPickable> OnButtonItemClicked;

        private List<ButtonItemPickable> _children = new List<ButtonItemPickable>();

        /// <summary>
        /// Registering the same button twice adds it twice and subscribes its handlers twice, so
        /// each of its events is relayed twice.
        /// </summary>
        public void Register(ButtonItemPickable button)
        {
            _children.Add(button);
            button.OnButtonItemPicked += ButtonItemPicked;
            button.OnButtonItemSelected += ButtonItemSelected;
            button.OnButtonItemClicked += ButtonItemClicked;
        }

        public void Unregister(ButtonItemPickable button)
        {
            // List.Remove drops only the first occurrence of the button.
            _children.Remove(button);
            button.OnButtonItemPicked -= ButtonItemPicked;
            button.OnButtonItemSelected -= ButtonItemSelected;
            button.OnButtonItemClicked -= ButtonItemClicked;
        }

        public int GetButtonIndex(ButtonItemPickable button)
        {
            // Returns -1 when the button is not registered.
            return _children.IndexOf(button);
        }

        public void SelectFirst()
        {
            if (_children.Count > 0)
                _children[0].SelectButton();
        }

        public void SetButtonsInteractable(bool state)
        {
            for (int i = 0; i < _children.Count; i++)
                _children[i].SetButtonInteractable(state);
        }

        public void ResetPickedButtons()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                var button = _children[i];

                if (button.IsPicked)
                    button.Unpick();
            }
        }

        private void ButtonItemPicked(ButtonItemPickable button)
        {
            if (OnButtonItemPicked != null)
                OnButtonItemPicked.Invoke(button);
        }

        private void ButtonItemSelected(ButtonItemPickable button)
        {
            if (OnButtonItemSelected != null)
                OnButtonItemSelected.Invoke(button);
        }

        private void ButtonItemClicked(ButtonItemPickable button)
        {
            OnButtonItemClicked?.Invoke(button);
        }
    }
}
