/*
 * Shows a kill counter in the form "count/target" for the activity that PlayStationActivityManager
 * tracks. Awake caches the label's default color and the target count. OnEnable subscribes to the
 * manager's progress and stop events and resets the text to zero. Each progress event rewrites the
 * count, flashes the progress color, fades the label back to its default color through a coroutine
 * and turns on the shaker. A stop event colors the label for success or failure and hides the
 * panel, and OnDisable unsubscribes, restores the color and stops any running fade.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class PS4ActivityPanel : UIView
    {

        [Header("Activity")]

        [SerializeField]
        private TextMeshProUGUI _label;

        [SerializeField]
        private Color _labelColorCompleted;

        [SerializeField]
        private Color _labelColorFailed;

        [SerializeField]
        private Color _labelColorProgress;

        [SerializeField]
        private float _colorShiftDuration = 0.5f;

        [SerializeField]
        private SimpleShaker _labelShaker;

        private const string k_labelFormat = "{0}/{1}";

        private Color _labelColorDefault;

        private int _targetKillCount;

        private Coroutine _colorShiftCoroutine;

        private PlayStationActivityManager _activityManager;

        /// <summary>
        /// Lerps from the label's current color to colorTarget over _colorShiftDuration of unscaled
        /// time, so the fade still runs when the time scale is zero. With a duration of 0.5, the
        /// factor is 0.5 at 0.25 s in. The loop exits before the factor reaches 1, so the final
        /// assignment snaps to the exact target.
        /// </summary>
        private IEnumerator CColorShift(Color colorTarget)
        {
            Color colorStart = _label.color;
            float timeStart = Time.unscaledTime;
            float timeEnd = timeStart + _colorShiftDuration;
            while (Time.unscaledTime < timeEnd)
            {
                float lerpFactor = Mathf.InverseLerp(timeStart, timeEnd, Time.unscaledTime);
                _label.color = Color.Lerp(colorStart, colorTarget, lerpFactor);
                yield return null;
            }

            _label.color = colorTarget;
            // Clearing the handle tells OnDisable there is no running fade to stop.
            _colorShiftCoroutine = null;
        }

        private void OnActivityStop(bool success)
        {
            if (success)
            {
                _label.color = _labelColorCompleted;
            }
            else
            {
                _label.color = _labelColorFailed;
            }

            Hide();
        }

        private void OnActivityProgress(int count)
        {
            _label.text = string.Format(k_labelFormat, count, _targetKillCount);
            _label.color = _labelColorProgress;
            // The fade starts from the progress color set just above and returns to the color
            // captured in Awake.
            _colorShiftCoroutine = StartCoroutine(CColorShift(_labelColorDefault));
            _labelShaker.enabled = true;
        }


        protected override void Awake()
        {
            base.Awake();

            // Read before any event recolors the label, so this is the color authored in the
            // scene; the fade and OnDisable both return to it.
            _labelColorDefault = _label.color;
            _activityManager = PlayStationActivityManager.Instance;
            // The target is read only once, so every later "count/target" string uses this value.
            _targetKillCount = _activityManager.TargetKillCount;
        }


        protected override void OnEnable()
        {
            base.OnEnable();

            _activityManager.OnProgress += OnActivityProgress;
            _activityManager.OnStop += OnActivityStop;

            // Each enable starts the counter display at "0/target", whatever was shown before.
            _label.text = string.Format(k_labelFormat, 0, _targetKillCount);
        }


        protected override void OnDisable()
        {
            base.OnDisable();

            _activityManager.OnProgress -= OnActivityProgress;
            _activityManager.OnStop -= OnActivityStop;

            // Undoes the completed, failed or progress color so the next enable starts from the
            // default color.
            _label.color = _labelColorDefault;

            if (_colorShiftCoroutine != null)
            {
                StopCoroutine(_colorShiftCoroutine);
                _colorShiftCoroutine = null;
            }
        }
    }
}
