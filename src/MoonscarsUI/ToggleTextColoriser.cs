/*
 * Sets a text's color each time a toggle's value changes: the on color when on, the off color when
 * off. Awake only subscribes, so the current state is not applied until the first change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    /// <summary>
    /// Assists in text color highlight for toggle element.
    /// </summary>
    public class ToggleTextColoriser : MonoBehaviour
    {
        [SerializeField] private Toggle _toggle;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Color _colorOff;
        [SerializeField] private Color _colorOn;


        private void OnStateChange(bool newState)
        {
            _text.color = newState ? _colorOn : _colorOff;
        }

        private void Awake()
        {
            _toggle.onValueChanged.AddListener(OnStateChange);
        }
    }
}
