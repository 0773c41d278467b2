/*
 * Builds a scrollable list of teleport destinations. At the top level it shows a hub button and
 * one button for each save point group that has at least one unlocked point. Opening a group
 * rebuilds the list with that group's unlocked points. Every rebuild runs Depopulate and then
 * Populate, which chains the buttons with explicit up/down navigation and selects one of them. A
 * click on a point button is only stored; the next Update writes the player's new position and
 * state into the active save, saves to disk, asks the scene controller to teleport and then raises
 * OnTeleporting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
	public class SavePointPickerController : MonoBehaviour
	{
		/// <summary>
		/// Raised from Update after the teleport request has been passed to the scene controller.
		/// </summary>
		public event Action OnTeleporting;

		[SerializeField] private Scrollbar _scrollbar;
		[SerializeField] private RectTransform _contentParent;
		[SerializeField] private SavePointPickerButton _buttonPrefab;
		[SerializeField] private SavePointGroupPickerButton _groupButtonPrefab;
		[SerializeField] private MapController _mapController;
		[SerializeField] private Selectable _categoryButton;
		
		[SerializeField, Header("SFX")] private AudioUIDictionarySO.ESoundType _teleportSound;

		/// <summary>
		/// The button whose GUID matches this is marked as the current save, and picking that point
		/// again does nothing.
		/// </summary>
		public string CurrentSavePointGUID { get; set; }
		/// <summary>
		/// True while the list shows one group's points instead of the top-level hub-and-groups
		/// list.
		/// </summary>
		public bool IsViewingGroup => _currentSavePointGroup != null;
		
		private List<SavePointPickerButton> _activeButtons = new List<SavePointPickerButton>();
		private List<SavePointGroupPickerButton> _activeGroupButtons = new List<SavePointGroupPickerButton>();
		/// <summary>
		/// Set by a click and consumed in the next Update, so the teleport runs outside the
		/// button's click callback.
		/// </summary>
		private SavePointPickerButton _pressedButtonLastFrame;
		/// <summary>
		/// The group whose points are listed; null means the top-level list.
		/// </summary>
		private SavePointsDatabaseSO.SavePointGroupInfo _currentSavePointGroup;
		/// <summary>
		/// The last group opened; it stays set after the group is closed so that the top-level list
		/// can reselect that group's button.
		/// </summary>
		private SavePointsDatabaseSO.SavePointGroupInfo _lastSavePointGroup;
		/// <summary>
		/// Holds every live point and group button in list order; Populate uses it to wire
		/// navigation and choose the default selection.
		/// </summary>
		private List<SavePointPickerButtonBase> _activeAllButtons = new List<SavePointPickerButtonBase>();

		/// <summary>
		/// Returns to the top-level list; _lastSavePointGroup is left as it was, so Populate
		/// reselects the group just left.
		/// </summary>
		public void CloseGroup()
		{
			_currentSavePointGroup = null;
			Depopulate();
			Populate();
		}
		
		/// <summary>
		/// Adds buttons to the existing lists without clearing them, so callers run Depopulate
		/// first to avoid duplicates.
		/// </summary>
		private void Populate()
		{
			if(_currentSavePointGroup == null)
			{
				string hubGUID = AssetDatabaseSO.Instance.SavePointsDatabase.HubSavePointInfo.GUID;
				// The hub button always comes first at the top level; if Init returns false, its
				// object is destroyed and it is not listed.
				SavePointPickerButton hub = Instantiate(_buttonPrefab, _contentParent);
				if(hub.Init(hubGUID))
				{
					_activeButtons.Add(hub);
					_activeAllButtons.Add(hub);
					hub.OnButtonClickedAction += OnButtonClicked;
					hub.OnButtonSelectedAction += OnButtonSelected;
					if(hubGUID == CurrentSavePointGUID)
					{
						hub.MarkAsCurrentSave();
					}
				}
				else
				{
					Destroy(hub.gameObject);
				}

				var allSavePointGroups = AssetDatabaseSO.Instance.SavePointsDatabase.AllSavePointGroups;
				var saveData = SaveSystem.SavesHandler.ActiveSave;
				for(int i = 0; i < allSavePointGroups.Length; i++)
				{
					SavePointsDatabaseSO.SavePointGroupInfo groupInfo = allSavePointGroups[i];

					bool atLeastOneIsUnlocked = false;
					// The loop stops at the first unlocked GUID it finds; a group with no unlocked
					// points gets no button.
					for(int j = 0; j < groupInfo.SavePointGUIDs.Length && !atLeastOneIsUnlocked; j++)
					{
						if(saveData.WorldData.GetIsSavePointUnlocked(groupInfo.SavePointGUIDs[j]))
							atLeastOneIsUnlocked = true;
					}
					if(!atLeastOneIsUnlocked)
						continue;
					
					SavePointGroupPickerButton groupButton = Instantiate(_groupButtonPrefab, _contentParent);
					groupButton.Init(groupInfo);
					_activeGroupButtons.Add(groupButton);
					_activeAllButtons.Add(groupButton);
					groupButton.OnButtonClickedAction += OnButtonGroupClicked;
					groupButton.OnButtonSelectedAction += OnButtonGroupSelected;
				}
			}
			else
			{
				// Walks the save's unlocked list rather than the group's GUID array, so buttons
				// follow unlock order, and only points that are both unlocked and in the group
				// appear.
				List<string> activeSaveUnlockedSavePoints = SaveSystem.SavesHandler.ActiveSave.WorldData.UnlockedSavePoints;
				for(int i = 0; i < activeSaveUnlockedSavePoints.Count; i++)
				{
					string saveGUID = activeSaveUnlockedSavePoints[i];
					
					bool isSaveInGroup = false;
					for(int j = 0; j < _currentSavePointGroup.SavePointGUIDs.Length && !isSaveInGroup; j++)
					{
						if(_currentSavePointGroup.SavePointGUIDs[j] == saveGUID)
							isSaveInGroup = true;
					}

					if(!isSaveInGroup)
						continue;
					
					SavePointPickerButton newButton = Instantiate(_buttonPrefab, _contentParent);
					if(newButton.Init(saveGUID))
					{
						_activeButtons.Add(newButton);
						_activeAllButtons.Add(newButton);
						if(saveGUID == CurrentSavePointGUID)
						{
							newButton.MarkAsCurrentSave();
						}
						newButton.OnButtonClickedAction += OnButtonClicked;
						newButton.OnButtonSelectedAction += OnButtonSelected;
					}
					else
					{
						Destroy(newButton.gameObject);
					}
				}
			}

			// One Navigation value is reused: left always leads to the category button, while up
			// and down are rewritten for each button. With three buttons, the first gets up = null
			// and down = second, and the last gets down = null, so navigation does not wrap.
			Navigation savePointButtonNavigation = new Navigation() 
			{
				mode = Navigation.Mode.Explicit,
				selectOnLeft = _categoryButton
			};
			for(int i = 0; i < _activeAllButtons.Count; i++)
			{
				savePointButtonNavigation.selectOnUp = i == 0 ? null : _activeAllButtons[i-1].Button;
				savePointButtonNavigation.selectOnDown = i == _activeAllButtons.Count-1 ? null : _activeAllButtons[i+1].Button;
				_activeAllButtons[i].SetNavigationConfiguration(savePointButtonNavigation);
			}

			// Only the top-level list can have group buttons. There, the button for
			// _lastSavePointGroup is selected, and if no button matches, nothing is selected;
			// otherwise the first listed button is selected.
			if(_activeGroupButtons.Count > 0 && _lastSavePointGroup != null)
			{
				for(int i = 0; i < _activeGroupButtons.Count; i++)
				{
					if(_activeGroupButtons[i].SavePointGroupInfo == _lastSavePointGroup)
					{
						_activeGroupButtons[i].Select();
						break;
					}
				}
			}
			else if(_activeAllButtons.Count > 0)
			{
				_activeAllButtons[0].Select();
			}
		}

		/// <summary>
		/// Walks backwards so that RemoveAt never shifts entries not yet visited; each button is
		/// unsubscribed before it is destroyed.
		/// </summary>
		private void Depopulate()
		{
			for(int i = _activeButtons.Count-1; i >= 0; i--)
			{
				SavePointPickerButton button = _activeButtons[i];
				_activeButtons.RemoveAt(i);
				button.OnButtonClickedAction -= OnButtonClicked;
				button.OnButtonSelectedAction -= OnButtonSelected;
				Destroy(button.gameObject);
			}
			for(int i = _activeGroupButtons.Count-1; i >= 0; i--)
			{
				SavePointGroupPickerButton button = _activeGroupButtons[i];
				_activeGroupButtons.RemoveAt(i);
				button.OnButtonClickedAction -= OnButtonGroupClicked;
				button.OnButtonSelectedAction -= OnButtonGroupSelected;
				Destroy(button.gameObject);
			}
			_activeAllButtons.Clear();
		}

		/// <summary>
		/// Returns early, with no sound, when the point is the current one. Otherwise it resets
		/// health loss, mana loss and mana debt to zero, sets position and shading, unlocks the
		/// point, saves, and hands the teleport to the scene controller.
		/// </summary>
		private void TeleportToSavePoint(SavePointsDatabaseSO.SavePointInfo savePointInfo)
		{
			if(savePointInfo.GUID == CurrentSavePointGUID)
			{
				return;
			}
			
			UISoundPlayer.PlayUISound(_teleportSound);
			
			SaveSystem.PlayerInstanceData playerInstanceData = SaveSystem.SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
			playerInstanceData.Position = savePointInfo.Position;
			playerInstanceData.CurrentHealthMissing = playerInstanceData.CurrentManaMissing = playerInstanceData.CurrentManaDebt = 0;
			playerInstanceData.ShadingType = savePointInfo.Shading;
			// Only a non-empty GUID is stored on the player and used to load reinforcement
			// bonuses.
			if(!string.IsNullOrEmpty(savePointInfo.GUID))
			{
				playerInstanceData.SavePointGUID = savePointInfo.GUID;
				PlayerInventory.LoadReinforcementBonuses(savePointInfo.GUID);
			}
			SaveSystem.SavesHandler.ActiveSave.WorldData.UnlockSavePoint(savePointInfo.GUID);
			// The save is written before the teleport call, so the file on disk already holds the
			// new position.
			SaveSystem.SavesHandler.ActiveSave.SaveToDisk(isNewSave: false);
			
			Singleton<SceneController>.Instance.TeleportPlayerToSavePoint(savePointInfo);
		}
		
		private void OnButtonClicked(SavePointPickerButton button)
		{
			_pressedButtonLastFrame = button;
		}

		/// <summary>
		/// Maps the button's index among point buttons to a scroll value, with the top item at the
		/// high end. With 5 buttons, index 0 gives 1 and Lerp gives 1.1, index 2 gives 0.5 and
		/// stays 0.5, and index 4 gives 0 and Lerp gives -0.1. Max(1, ...) keeps a single button
		/// from dividing by zero.
		/// </summary>
		private void OnButtonSelected(SavePointPickerButton button)
		{
			float scrollValue = 1f - (float)_activeButtons.IndexOf(button) / Mathf.Max(1, _activeButtons.Count-1);
			scrollValue = Mathf.Lerp(-0.1f, 1.1f, scrollValue);
			_scrollbar.value = scrollValue;
			_mapController.InjectSavePoint(button.SavePointInfo);
		}
		
		private void OnButtonGroupClicked(SavePointGroupPickerButton button)
		{
			// Opening a group also records it as the last group, for reselection after CloseGroup.
			_lastSavePointGroup = _currentSavePointGroup = button.SavePointGroupInfo;
			Depopulate();
			Populate();
		}
		
		private void OnButtonGroupSelected(SavePointGroupPickerButton button)
		{
			// Same mapping as OnButtonSelected, but indexed among group buttons only, so the hub
			// button is not counted.
			float scrollValue = 1f - (float)_activeGroupButtons.IndexOf(button) / Mathf.Max(1, _activeGroupButtons.Count-1);
			scrollValue = Mathf.Lerp(-0.1f, 1.1f, scrollValue);
			_scrollbar.value = scrollValue;
		}

		private void Update()
		{
			// The pending click is cleared before the event fires, so each click teleports only
			// once.
			if(_pressedButtonLastFrame != null)
			{
				TeleportToSavePoint(_pressedButtonLastFrame.SavePointInfo);
				_pressedButtonLastFrame = null;
				OnTeleporting?.Invoke();
			}
		}

		private void OnEnable()
		{
			// Because OnDisable clears the current group, enabling the picker always starts at the
			// top-level list.
			Populate();
		}

		private void OnDisable()
		{
			Depopulate();
			// _lastSavePointGroup is not cleared, so reopening the picker reselects the group that
			// was last opened.
			_currentSavePointGroup = null;
		}
	}
}
