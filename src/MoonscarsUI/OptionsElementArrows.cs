/*
 * Shows one entry from a list of strings on a slider whose whole-number value is the index into
 * the list. Moving the slider updates the localized label and raises OnValueChanged with the index
 * and its raw string. Submitting raises OnSubmitted with the current index and string.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class OptionsElementArrows : OptionsElement
    {
        public event System.Action<int, string> OnValueChanged;
        public event System.Action<int, string> OnSubmitted;


        [SerializeField]   TextMeshProUGUI _valueText;
        [SerializeField]   SliderExpanded  _slider;
        [SerializeField]   GameObject      _hintInput;

        /// <summary>
        /// Starts with one empty entry so that index 0 is valid before SetValueList is called.
        /// </summary>
        List<string> _valueList = new List<string>() { string.Empty };

        int _currentIndex;


        /// <summary>
        /// The list is filled before the slider is moved, because setting the slider value can
        /// raise its change event, which reads the list. For example, three values give maxValue 2,
        /// so the indices run from 0 to 2.
        /// </summary>
        public void SetValueList(string[] valueList, int selectedValue)
        {
            _valueList.Clear();
            _valueList.AddRange(valueList);

            _slider.maxValue = valueList.Length - 1;
            _slider.value    = selectedValue;
            _currentIndex    = selectedValue;

            UpdateText();
        }

        public void ShowHintInput(bool value)
        {
            _hintInput?.SetActive(value);
        }

        public void UpdateText()
        {
            _valueText.text = _valueList[_currentIndex].ToLocalized();
            _valueText.SetLocalizedFont();
        }

        void OnSliderValueChange(float value)
        {
            // The slider reports a float; for example, 1.6 rounds to index 2.
            int iValue = Mathf.RoundToInt(value);
            
            _currentIndex = iValue;
            UpdateText();
            OnValueChanged?.Invoke(iValue, _valueList[iValue]);
        }

        void OnSliderSelected()
        {
            SetHighlighted(true);
            RaiseOnSelectEvent();
        }

        void OnSliderDeselected()
        {
            SetHighlighted(false);
        }

        void OnSliderSubmitted()
        {
            Debug.Log("OptionsElementArrows::OnSliderSubmitted()");
            // Passes the raw string from the list, not the localized label text.
            OnSubmitted?.Invoke(_currentIndex, _valueList[_currentIndex]);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _slider.onValueChanged.AddListener(OnSliderValueChange);
            _slider.OnSelected += OnSliderSelected;
            _slider.OnDeselected += OnSliderDeselected;
            _slider.OnSubmitted += OnSliderSubmitted;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _slider.onValueChanged.RemoveListener(OnSliderValueChange);
            _slider.OnSelected -= OnSliderSelected;
            _slider.OnDeselected -= OnSliderDeselected;
            _slider.OnSubmitted -= OnSliderSubmitted;
        }
    }
}
