/*
 * A sliding door opened or closed by player use or by a linked trigger receiver, with optional
 * required keys and a global save flag that holds its state. Awake runs Init, which restores the
 * open state from the flag (falling back to _startOpen), snaps the slide to its end position and
 * sets the collider and spikes. Toggle flips the state, writes the flag and starts CDoorSlide,
 * whose coroutine handle blocks further use and receiver input until the slide ends. Keyed doors
 * hide their use trigger once open, so the player cannot close them again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;
using TMPro;

public class Door : MonoBehaviour
{
	[SerializeField] private PlayerTrigger _trigger;
	[SerializeField] private TriggerReceiver _triggerReceiver;
	[SerializeField] private PlayerItemBaseSO[] _requiredKeys = null;
	[SerializeField] private TextMeshPro _useFailedText = null;
	[SerializeField] [GlobalFlag] private string _globalFlagUsed = null;
	[SerializeField] private Collider2D _collider = null;
	[SerializeField] private float _slideDistance = 0.64f;
	[SerializeField] private float _openSpeed = 1.0f;
	[SerializeField] private float _closeSpeed = 5.0f;
	[SerializeField] private bool _startOpen = false;
	[SerializeField] private Transform _doorSliding = null;

	[Space]
	[SerializeField] private GameObject _spikesLeft = null;
	[SerializeField] private GameObject _spikesRight = null;

	[Header("Sounds")]
	[SerializeField] private string _soundOpen = null;
	[SerializeField] private string _soundClose = null;
	[SerializeField] private string _soundFail = null;
	[SerializeField] private string _soundUnlock = null;
	[SerializeField] private string _soundDistant = null;

	private bool _isOpen = false;
	public bool IsDoorOpen => _isOpen;
	
	/// <summary>
	/// Spike activity captured in Init; closing restores these values, while opening deactivates
	/// both spikes.
	/// </summary>
	private bool _spikesLeftEnabledOnStart = false;
	private bool _spikesRightEnabledOnStart = false;
	
	private Coroutine _doorSlideCoroutine = null;
	private Coroutine _failTextShowCoroutine = null;


	public string GlobalFlagUsed => _globalFlagUsed;


	public void Toggle(bool writeToSave = true)
	{
		_isOpen = !_isOpen;
		_collider.enabled = !_isOpen;

		string sound = _isOpen ? _soundOpen : _soundClose;
		if (!string.IsNullOrEmpty(sound))
		{
			AudioController.Play(sound, transform);
		}

		if (!string.IsNullOrEmpty(_soundDistant))
		{
			AudioController.Play(_soundDistant, transform);
		}

		// Passing writeToSave as false lets a caller flip the door without recording it in the
		// save.
		if (writeToSave && !string.IsNullOrEmpty(_globalFlagUsed))
		{
			SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag(_globalFlagUsed, _isOpen);
		}
		
		_doorSlideCoroutine = StartCoroutine(CDoorSlide());
		
		if (_isOpen && _requiredKeys.Length > 0)
		{
			_trigger.gameObject.SetActive(false);
		}
	}


	private void Init()
	{
		if (_spikesRight != null && _spikesLeft != null)
		{
			_spikesLeftEnabledOnStart = _spikesLeft.activeSelf;
			_spikesRightEnabledOnStart = _spikesRight.activeSelf;
		}
		else
		{
			Debug.LogError("Door::Init() - one of the spikes is null");
		}


		if (string.IsNullOrEmpty(_globalFlagUsed))
		{
			_isOpen = _startOpen;
		}
		else
		{
			bool? realIsOpen = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_globalFlagUsed);
			// A missing flag yields null, so a door with no saved state takes its inspector
			// default.
			_isOpen = realIsOpen ?? _startOpen;
		}

		_doorSliding.localPosition = new Vector2(0, _isOpen ? _slideDistance : 0);
		_collider.enabled = !_isOpen;
		SetSpikesState(_isOpen);
		
		if (_isOpen && _requiredKeys.Length > 0)
		{
			_trigger.gameObject.SetActive(false);
		}
	}

	private void SetSpikesState(bool isOpen)
	{
		if (_spikesLeft == null || _spikesRight == null)
		{
			Debug.LogError("Door::SetSpikesState() - at least one of the spikes is null");
			return;
		}
		
		if (!isOpen)
		{
			_spikesLeft.SetActive(_spikesLeftEnabledOnStart);
			_spikesRight.SetActive(_spikesRightEnabledOnStart);
		}
		else
		{
			_spikesLeft.SetActive(false);
			_spikesRight.SetActive(false);
		}
	}


	private IEnumerator CDoorSlide()
	{
		if (_triggerReceiver != null)
		{
			_triggerReceiver.SetAcceptingTriggers(false);
		}

		if (_isOpen)
		{
			// Spikes are cleared before an opening slide but restored only after a closing slide
			// finishes.
			SetSpikesState(true);
		}

		Vector2 targetPos = new Vector2(0, _isOpen ? _slideDistance : 0);

		// The loop gives up after one second even if the door hasn't arrived, and the snap below
		// jumps it to the target. At openSpeed 1 and slideDistance 0.64, opening takes about 0.64
		// seconds.
		float endTime = Time.time + 1f;
		while (Time.time < endTime && Vector2.Distance(_doorSliding.localPosition, targetPos) >= 0.01f)
		{
			yield return null;
			// The move comes after the yield, so the first step happens one frame after the
			// toggle.
			_doorSliding.localPosition = Vector2.MoveTowards(_doorSliding.localPosition, targetPos, (_isOpen ? _openSpeed : _closeSpeed) * Time.deltaTime);
		}

		_doorSliding.localPosition = targetPos;
		
		if (_triggerReceiver != null)
		{
			_triggerReceiver.SetAcceptingTriggers(true);
		}

		if (!_isOpen)
		{
			SetSpikesState(false);
		}

		_doorSlideCoroutine = null;
	}


	private IEnumerator CShowTextFail()
	{
		_useFailedText.gameObject.SetActive(true);

		// Fade-in: cos runs from −1 toward 1 as the phase goes from π to 2π, so alpha rises from 0
		// to 1. At a deltaTime of 1/60 each step adds 1/3 radian, so this takes about ten frames.
		for (float timer = Mathf.PI; timer < Mathf.PI * 2; timer += Time.deltaTime * 20) 
		{
			_useFailedText.color = new Color(1, 1, 1, (Mathf.Cos(timer) + 1) * 0.5f);
			yield return null;
		}

		// Pulses alpha between 0.5 and 1 for two cosine periods, starting at full opacity.
		for (float timer = 0; timer < Mathf.PI * 4; timer += Time.deltaTime * 20)
		{
			_useFailedText.color = new Color(1, 1, 1, 0.75f + Mathf.Cos(timer) * 0.25f);
			yield return null;
		}

		// Fade-out: cos goes from 1 back to −1, so alpha falls from 1 to 0.
		for (float timer = Mathf.PI * 2; timer < Mathf.PI * 3; timer += Time.deltaTime * 20)
		{
			_useFailedText.color = new Color(1, 1, 1, (Mathf.Cos(timer) + 1) * 0.5f);
			yield return null;
		}

		_useFailedText.gameObject.SetActive(false);
		
		_failTextShowCoroutine = null;
	}

	
	private void OnPlayerUsed(PlayerTrigger trigger, PlayerController player)
	{
		// Ignore while animating
		if (_doorSlideCoroutine != null)
		{
			return;
		}

		// We need some key
		if (_requiredKeys.Length > 0)
		{
			// Already unlocked
			if (_isOpen)
			{
				return;
			}

			// Check that every key is owned
			for (int i = 0; i < _requiredKeys.Length; i++)
			{
				if (!PlayerInventory.IsItemOwned(_requiredKeys[i]))
				{
					Debug.Log("Door - key missing in player inventory");
					
					// Play failed sound.
					if (!string.IsNullOrEmpty(_soundFail))
					{
						AudioController.Play(_soundFail, transform);
					}

					// A running fade is stopped, so a repeated failed use restarts it instead of
					// running two fades at once.
					if (_failTextShowCoroutine != null)
					{
						StopCoroutine(_failTextShowCoroutine);
					}

					if (_useFailedText != null)
					{
						_failTextShowCoroutine = StartCoroutine(CShowTextFail());
					}

					return;
				}
			}
			
			if (!string.IsNullOrEmpty(_soundUnlock))
			{
				AudioController.Play(_soundUnlock, transform);
			}
		}

		// We can go
		Toggle();
	}

	private void OnTriggerReceivedSimple()
	{
		if (_doorSlideCoroutine != null)
		{
			return;
		}

		Toggle();
	}


	private void Awake()
	{
		if (_trigger != null)
		{
			_trigger.OnPlayerUseAction += OnPlayerUsed;
		}

		Init();
	}

	private void OnEnable()
	{
		if (_triggerReceiver != null)
		{
			_triggerReceiver.OnReceivedTriggerSimple += OnTriggerReceivedSimple;
		}
	}

	private void OnDisable()
	{
		if (_triggerReceiver != null)
		{
			_triggerReceiver.OnReceivedTriggerSimple -= OnTriggerReceivedSimple;
		}
	}
}
