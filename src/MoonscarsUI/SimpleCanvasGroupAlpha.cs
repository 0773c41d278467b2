/*
 * Fades a CanvasGroup's alpha along a curve over a duration measured in unscaled time, so the fade
 * runs even when the game is paused, restarting each time the object is enabled. Past the end it
 * restarts the cycle, disables the object, or leaves alpha at its last value.
 */
using UnityEngine;

namespace MoonscarsUI;

[RequireComponent(typeof(CanvasGroup))]
public class SimpleCanvasGroupAlpha : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve _alphaCurve;

	[SerializeField]
	private float _duration = 1f;

	[SerializeField]
	private bool _startAtRandom;

	[SerializeField]
	private bool _loop;

	[SerializeField]
	private bool _onEndDisableObject;

	private float _startTime;

	private float _endTime;

	private CanvasGroup _canvasGroup;

	private void Awake()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
	}

	private void OnEnable()
	{
		_startTime = Time.unscaledTime;
		_endTime = _startTime + _duration;
		if (_startAtRandom)
		{
			// Moves the whole window earlier, so the fade begins mid-cycle. For example, with
			// duration 1 and offset 0.3, the curve starts at 0.3.
			float offset = Random.Range(0f, _duration);
			_startTime -= offset;
			_endTime -= offset;
		}
	}

	private void Update()
	{
		if (Time.unscaledTime > _endTime)
		{
			if (!_loop)
			{
				if (_onEndDisableObject)
				{
					base.gameObject.SetActive(value: false);
				}
				return;
			}
			_startTime = Time.unscaledTime;
			_endTime = _startTime + _duration;
		}
		// Maps elapsed time to 0–1 for the curve.
		float time = Mathf.InverseLerp(_startTime, _endTime, Time.unscaledTime);
		_canvasGroup.alpha = _alphaCurve.Evaluate(time);
	}
}
