/*
 * Plays UI sounds when a selectable is selected or submitted. If the object also has a
 * ButtonExpanded that uses hold, the submit sound plays when the hold completes instead of on
 * submit.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace MoonscarsUI
{
    public class ButtonSounds : MonoBehaviour, ISubmitHandler, ISelectHandler
    {
        [SerializeField] private AudioUIDictionarySO.ESoundType _submitSound = AudioUIDictionarySO.ESoundType.ButtonSuccess;
        [SerializeField] private AudioUIDictionarySO.ESoundType _selectSound = AudioUIDictionarySO.ESoundType.GenericHit;

        private ButtonExpanded _buttonExpanded;



        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
            UISoundPlayer.PlayUISound(_selectSound);
        }

        void ISubmitHandler.OnSubmit(BaseEventData eventData)
        {
            // Without a ButtonExpanded, or when hold is off, the sound plays on submit.
            if (_buttonExpanded == null || (!_buttonExpanded.IsUsingHold))
            {
                UISoundPlayer.PlayUISound(_submitSound);
            }
        }

        private void OnButtonHoldCompleted() => UISoundPlayer.PlayUISound(_submitSound);

        private void OnEnable()
        {
            // Looked up on every enable, and the subscription is paired with the removal in
            // OnDisable, so re-enabling never adds a second handler.
            _buttonExpanded = GetComponent<ButtonExpanded>();
            if (_buttonExpanded != null)
            {
                _buttonExpanded.OnHoldCompleted += OnButtonHoldCompleted;
            }
        }

        private void OnDisable()
        {
            if (_buttonExpanded != null)
            {
                _buttonExpanded.OnHoldCompleted -= OnButtonHoldCompleted;
            }
        }
    }

}
