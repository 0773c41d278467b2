/*
 * A wall the player can open only with the flesh-wall upgrade. Use starts the open animation. When
 * its loop completes, the save flag is set and SetupOpen shows the open sprite and removes the
 * collider, trigger, animators and this component. Awake applies the saved flag first. If the wall
 * is still closed, it plays the loop sound and shows the trigger only when the upgrade is owned;
 * otherwise it waits for the unlock event to show it.
 */
using TMPro;
using UnityEngine;

public class FleshWall : MonoBehaviour
{
	[SerializeField] private SpriteRenderer _spriteRenderer = null;
	[SerializeField] private SpritesheetController _spritesheetControllerIdle = null;
	[SerializeField] private SpritesheetController _spritesheetControllerOpen = null;
	[SerializeField] private Sprite _spriteOpen = null;
	[SerializeField] private Collider2D _physicsCollider = null;
	[SerializeField] private PlayerTrigger _playerTrigger = null;
	[SerializeField] [GlobalFlag] private string _useFlag = null;
	[SerializeField] private HintInteractable _hintInteractable = null;
	
	[Header("SFX")]
	[SerializeField] private string _soundLoopID = null;
	[SerializeField] private string _soundOpenID = null;

	
	public string GUID => _useFlag;
	
	private ClockStone.AudioObject _soundLoop;
	private bool _isOpen = false;

	
	private void SetupOpen()
	{
		_isOpen = true;

		_spriteRenderer.sprite = _spriteOpen;
		_physicsCollider.enabled = false;

		// Destroying this component runs its OnDestroy, which stops the loop sound and
		// unsubscribes; the hint object is only deactivated, not destroyed.
		Destroy(_physicsCollider);
		Destroy(this);
		Destroy(_playerTrigger.gameObject);
		Destroy(_spritesheetControllerIdle);
		Destroy(_spritesheetControllerOpen);
		_hintInteractable.gameObject.SetActive(false);
	}


	private void OnPlayerUse(PlayerTrigger trigger, PlayerController player)
	{
		if (!SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_FleshWall)
		{
			return;
		}
		// Unsubscribing and hiding the trigger prevent a second use while the open animation
		// plays.
		_playerTrigger.OnPlayerUseAction -= OnPlayerUse;
		
		_spritesheetControllerIdle.enabled = false;
		_spritesheetControllerOpen.enabled = true;
		
		_playerTrigger.gameObject.SetActive(false);

		AudioController.Play(_soundOpenID, transform.position, null);
	}

	private void OnOpenAnimationComplete(SpritesheetController spritesheetController)
	{
		if (!string.IsNullOrEmpty(_useFlag))
		{
			SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag(_useFlag, true);
		}

		SetupOpen();
	}


	private void OnAbilityUnlockedFleshWall()
	{
		// One-shot handler: it unsubscribes itself and then shows the use trigger.
		SaveSystem.SavesHandler.ActiveSave.PlayerData.OnAbilityUnlockedFleshWall -= OnAbilityUnlockedFleshWall;
		_playerTrigger.gameObject.SetActive(true);
	}


	private void Awake()
	{
		_playerTrigger.OnPlayerUseAction += OnPlayerUse;
		_spritesheetControllerOpen.OnLoopComplete += OnOpenAnimationComplete;
		
		if (!string.IsNullOrEmpty(_useFlag))
		{
			bool? isOpen = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_useFlag);
			if (isOpen.HasValue && isOpen.Value)
			{
				SetupOpen();
			}
		}

		// _isOpen is true here only if SetupOpen ran above because of the saved flag.
		if (!_isOpen)
		{
			_soundLoop = AudioController.Play(_soundLoopID, transform);
			
			bool hasFleshWallUpgrade = SaveSystem.SavesHandler.ActiveSave.PlayerData.Upgrade_FleshWall;
			_playerTrigger.gameObject.SetActive(hasFleshWallUpgrade);
			if (!hasFleshWallUpgrade)
			{
				SaveSystem.SavesHandler.ActiveSave.PlayerData.OnAbilityUnlockedFleshWall += OnAbilityUnlockedFleshWall;
			}
		}
		else
		{
			_playerTrigger.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (_soundLoop != null)
		{
			_soundLoop.Stop();
			_soundLoop = null;
		}
		
		_playerTrigger.OnPlayerUseAction -= OnPlayerUse;
		_spritesheetControllerOpen.OnLoopComplete -= OnOpenAnimationComplete;

		SaveSystem.SavesHandler.ActiveSave.PlayerData.OnAbilityUnlockedFleshWall -= OnAbilityUnlockedFleshWall;
	}
}
