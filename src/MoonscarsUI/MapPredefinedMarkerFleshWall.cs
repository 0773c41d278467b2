/*
 * Switches a predefined marker's icon between the closed and opened wall sprites from a boolean
 * global flag, each time the sibling MapPredefinedMarker validates. Invalid markers and an empty
 * flag name leave the icon unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
	public class MapPredefinedMarkerFleshWall : MonoBehaviour
	{
		[SerializeField]
		private string _fleshWallFlag;

		[SerializeField]
		private Image _icon;
		[SerializeField]
		private Sprite _wallClosed;
		[SerializeField]
		private Sprite _wallOpened;
		
		private MapPredefinedMarker _mapMarker;

		private void OnInitialised(MapPredefinedMarker marker, bool validationState)
		{
			if (validationState && string.IsNullOrEmpty(_fleshWallFlag) == false)
			{
				bool? state = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_fleshWallFlag);
				// A missing flag (null) counts as closed; SetNativeSize then resizes the Image to
				// the chosen sprite.
				_icon.sprite = (state != null && state.Value == true ? _wallOpened : _wallClosed);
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
