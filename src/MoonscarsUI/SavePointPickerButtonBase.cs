/*
 * Shared base for the save point picker buttons. It holds the button and label that subclasses
 * fill in, and exposes the button along with helpers that set its navigation and give it focus.
 */
using MoonscarsUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class SavePointPickerButtonBase : MonoBehaviour
    {
        [SerializeField]
        protected ButtonExpanded _button;

        [SerializeField]
        protected TextMeshProUGUI _label;


        public ButtonExpanded Button => _button;


        public void SetNavigationConfiguration(Navigation newNav)
        {
            // Assigns a whole Navigation value, so the caller sets the mode and all neighbors at
            // once.
            _button.navigation = newNav;
        }

        public void Select()
        {
            _button.Select();
        }
    }
}
