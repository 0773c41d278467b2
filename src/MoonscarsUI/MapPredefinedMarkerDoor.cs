/*
 * Switches a predefined marker's icon between the locked and unlocked sprites from a boolean
 * global flag, each time the sibling MapPredefinedMarker validates. Invalid markers and an empty
 * flag name leave the icon unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
	public class MapPredefinedMarkerDoor : MonoBehaviour
	{
		[SerializeField]
		private string _doorFlag;

		[SerializeField]
		private Image _icon;
		[SerializeField]
		private Sprite _locked;
		[SerializeField]
		private Sprite _unlocked;
		
		private MapPredefinedMarker _mapMarker;

		private void OnInitialised(MapPredefinedMarker marker, bool validationState)
		{
			if (validationState && string.IsNullOrEmpty(_doorFlag) == false)
			{
				bool? state = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_doorFlag);
				// A missing flag (null) counts as locked; SetNativeSize then resizes the Image to
				// the chosen sprite.
				_icon.sprite = (state != null && state.Value == true ? _unlocked : _locked);
				_icon.SetNativeSize();
			}
		}

		private void Awake()
		{
			_mapMarker = GetComponent<MapPredefinedMarker>();
			_mapMarker.OnInitialised += OnInitialised;
		}

		void OnDestroy()
		{
			_mapMarker.OnInitialised -= OnInitialised;
		}
	}
}
