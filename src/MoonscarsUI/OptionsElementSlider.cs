/*
 * Wraps a slider as an options row whose label shows the value either rounded or as a percentage
 * of the slider's range. Values can be read and set in slider units or normalized from 0 to 1, and
 * both events pass the normalized value. Select and deselect drive the highlight, as in the other
 * rows.
 */
using System;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class OptionsElementSlider : OptionsElement
    {
        [Serializable]
        public enum ELabelDisplayType
        {
            DirectValue,
            Percent
        }

        public event Action<float> OnSliderChanged;
        public event Action<float> OnSubmitted;


        [SerializeField] TextMeshProUGUI  _valueText;
        [SerializeField] ELabelDisplayType _valueDisplayType;
        [SerializeField] SliderExpanded   _slider;


        /// <summary>
        /// Also sets the label directly, so it updates even when the value doesn't change or the
        /// change listener isn't attached because the row is disabled.
        /// </summary>
        public float SliderValue
        {
            get => _slider.value;

            set
            {
                _slider.value = value;
                SetLabelValue(value);
            }
        }

        /// <summary>
        /// Maps through the slider range: with min 0 and max 10, a value of 5 reads as 0.5, and
        /// setting 0.25 gives 2.5.
        /// </summary>
        public float SliderValue01
        {
            get => Mathf.InverseLerp(_slider.minValue, _slider.maxValue, _slider.value);

            set
            {
                float realValue = Mathf.Lerp(_slider.minValue, _slider.maxValue, value);

                _slider.value = realValue;
                SetLabelValue(realValue);
            }
        }

        public void UpdateFont()
        {
            _valueText.SetLocalizedFont();
        }

        void SetLabelValue(float value)
        {
            if (_valueDisplayType == ELabelDisplayType.DirectValue)
            {
                // Rounds to the nearest integer, and Mathf.RoundToInt sends halves to the even
                // integer, so 2.5 shows as 2.
                _valueText.text = Mathf.RoundToInt(value).ToString();
            }
            else
            {
                // Shows the position within the range with no decimals: min 0, max 10 and value
                // 2.5 give 25 %.
                _valueText.text = string.Format("{0:0.} %", Mathf.InverseLerp(_slider.minValue, _slider.maxValue, value) * 100f);
            }

            UpdateFont();
        }

        void OnSliderValueChange(float value)
        {
            SetLabelValue(value);
            
            // Listeners receive the normalized position, not the slider value.
            OnSliderChanged?.Invoke(Mathf.InverseLerp(_slider.minValue, _slider.maxValue, value));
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
            Debug.Log("OptionsElementSlider::OnSliderSubmitted()");
            // Also passes the normalized position, read from the slider's current value.
            OnSubmitted?.Invoke(Mathf.InverseLerp(_slider.minValue, _slider.maxValue, _slider.value));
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
