using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoonscarsUI
{
    /// <summary>
    /// Slider that raises events when it is selected, deselected and submitted, like ButtonExpanded
    /// does for buttons.
    /// </summary>
    public class SliderExpanded : Slider, ISubmitHandler
    {
        public event System.Action OnSelected;
        public event System.Action OnDeselected;
        public event System.Action OnSubmitted;

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);

            OnSelected?.Invoke();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            OnDeselected?.Invoke();
        }

        /// <summary>
        /// Ignored while the slider is inactive or not interactable, as a button's submit is.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            OnSubmitted?.Invoke();
        }
    }
}
