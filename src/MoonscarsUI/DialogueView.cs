/*
 * Shows one dialogue line with a speaker name. Both submit and cancel close the view by raising
 * OnClosed and then destroying the object, but only after a fixed interval has passed since the
 * view was enabled or last given text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class DialogueView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI     _dialogueText;
        [SerializeField]
        private TextMeshProUGUI     _nameText;

        [SerializeField]
        private VerticalLayoutGroup _verticalLayout;

        public event Action OnClosed;

        private float _onEnableTimestamp;

        public void SetText(string text, string name)
        {
            _dialogueText.SetText(text);
            _dialogueText.SetLocalizedFont();
            _nameText.text = name;
            _nameText.SetLocalizedFont();
            // Resetting the timestamp restarts the guard interval for each new line, so a press
            // meant for the previous line cannot close this one at once.
            _onEnableTimestamp = Time.unscaledTime;

            _verticalLayout.enabled = true;
        }

        private void OnSubmit()
        {
            if (_onEnableTimestamp + Constants.UI.DialogueAcceptInterval < Time.unscaledTime) // Prevent close instantly after open because of input system mix.
            {
                // OnClosed runs before destruction is requested, so subscribers still see a live
                // object.
                OnClosed?.Invoke();
                Destroy(gameObject);
            }
        }

        private void OnEnable()
        {
            _onEnableTimestamp = Time.unscaledTime;

            Singleton<PlayerInputNewUI>.Instance.OnSubmitPressed += OnSubmit;
            // Cancel is routed to the same handler, so it closes the dialogue exactly as submit
            // does.
            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnSubmit;
        }

        private void OnDisable()
        {
            Singleton<PlayerInputNewUI>.Instance.OnSubmitPressed -= OnSubmit;
            Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnSubmit;
        }
    }
}
