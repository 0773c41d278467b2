/*
 * Relays clicks on its button as OnOpeningSpellLearningScreen, which SavePointPanel uses to close
 * itself and open the spell-learning screen.
 */
using System;
using UnityEngine;

namespace MoonscarsUI
{
    public class SavePointLearnSpellsPanel : MonoBehaviour
    {
        public event Action OnOpeningSpellLearningScreen;

        [SerializeField]
        private ButtonExpanded _button;


        private void OnButtonPressed()
        {
            OnOpeningSpellLearningScreen?.Invoke();
        }


        private void Awake()
        {
            _button.onClick.AddListener(OnButtonPressed);
        }


        private void OnDestroy()
        {
            _button.onClick.RemoveListener(OnButtonPressed);
        }
    }
}
