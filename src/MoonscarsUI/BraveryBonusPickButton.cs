/*
 * A choice button on the bravery bonus panel. Init turns a bonus index into a name, icon and
 * description taken from the cloning settings, or into a disabled "unavailable" entry. A click
 * raises OnPressed with the button itself, so the listener can read Index and Modifier.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace MoonscarsUI
{
    public class BraveryBonusPickButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _bonusName;
        [SerializeField] private TextMeshProUGUI _bonusDescription;
        [SerializeField] private Image _bonusIcon;
        [SerializeField] private Button _button;

        // not id field because database might change and saved id-s will point to something else
        private UnitModifierBase _bonusModifier;
        private int _bonusIndex;

        public event System.Action<BraveryBonusPickButton> OnPressed;

        public UnitModifierBase Modifier
        {
            get { return _bonusModifier; }
        }

        public int Index
        {
            get { return _bonusIndex; }
        }

        private const string k_bonusUnavailableNameTerm = "UI/BraveryPanel/BonusUnavailable";

        /// <summary>
        /// A negative index, or an entry whose Effect is null, gives the unavailable state. A
        /// non-negative index must lie inside BraveryBonusEffects.
        /// </summary>
        public void Init(int index)
        {
            _bonusIndex = index;
            _bonusModifier = index < 0 ? null : AssetDatabaseSO.Instance.CloningSystemSettings.BraveryBonusEffects[index].Effect;

            if (_bonusModifier == null || index < 0)
            {
                _bonusName.text = k_bonusUnavailableNameTerm.ToLocalized();
                _bonusName.SetLocalizedFont();

                _bonusIcon.sprite = null;

                _bonusDescription.text = string.Empty;
                _bonusDescription.SetLocalizedFont();

                _button.interactable = false;

                return;
            }

            _bonusName.text = _bonusModifier.Name.ToLocalized();
            _bonusName.SetLocalizedFont();
            
            _bonusIcon.sprite = _bonusModifier.Icon;

            // The description is the localized text, a space, and then InfoScreenValue, which is
            // not passed through ToLocalized.
            _bonusDescription.text = _bonusModifier.InfoScreenDescription.ToLocalized() + " " + _bonusModifier.InfoScreenValue;
            _bonusDescription.SetLocalizedFont();

            _button.interactable = true;
        }

        public void Select()
        {
            // Clearing the selection first makes Select take effect even when this button is
            // already selected, so the button gets a fresh select event.
            EventSystem.current.SetSelectedGameObject(null);
            _button.Select();
        }

        private void OnButtonPress()
        {
            if (OnPressed != null)
                OnPressed.Invoke(this);
        }

        private void Awake()
        {
            _button.onClick.AddListener(OnButtonPress);
        }
    }
}
