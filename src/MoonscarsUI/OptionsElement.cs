/*
 * Base class for one row of the options menu. Subclasses call SetHighlighted and
 * RaiseOnSelectEvent from their control's select and deselect events, and panels listen to
 * OnSelected. Disabling a row always clears its highlight.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class OptionsElement : MonoBehaviour
    {
        public event Action<OptionsElement> OnSelected;

        [SerializeField] protected Image     _imageHighlight;
        [SerializeField]          CanvasGroup _canvasGroup;
        [SerializeField] Selectable _interactable;


        public void SetInteractable(bool value)
        {
            // Rows that are not interactable are dimmed to a quarter opacity. _interactable may be
            // null here, but Select needs it to be set.
            _canvasGroup.alpha = value ? 1f : 0.25f;

            if (_interactable != null)
                _interactable.interactable = value;
        }

        public void Select()
        {
            _interactable.Select();
        }

        protected void SetHighlighted(bool value)
        {
            _imageHighlight.enabled = value;
        }

        protected void RaiseOnSelectEvent()
        {
            OnSelected?.Invoke(this);
        }

        protected virtual void OnEnable()
        {

        }

        protected virtual void OnDisable()
        {
            SetHighlighted(false);
        }
    }
}
