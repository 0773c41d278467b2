/*
 * Hides a predefined map marker whose pickup has already been used in the active save, by
 * listening to the sibling MapPredefinedMarker's OnInitialised. It acts only when the marker
 * validated and a pickup GUID is set.
 */
using UnityEngine;

namespace MoonscarsUI
{
	public class MapPredefinedMarkerCollectible : MonoBehaviour
	{
		[SerializeField]
		private string _itemPickupGuid;
		
		private MapPredefinedMarker _mapMarker;

		private void OnInitialised(MapPredefinedMarker marker, bool validationState)
		{
			if (validationState && string.IsNullOrEmpty(_itemPickupGuid) == false)
			{
				if (SaveSystem.SavesHandler.ActiveSave.GetIsPickupUsed_SlowSearch(_itemPickupGuid))
				{
					gameObject.SetActive(false);
				}
			}
		}
		
		private void Awake()
		{
			// Needs a MapPredefinedMarker on the same GameObject; subscribes here and unsubscribes
			// in OnDestroy.
			_mapMarker = GetComponent<MapPredefinedMarker>();
			_mapMarker.OnInitialised += OnInitialised;
		}

		void OnDestroy()
		{
			_mapMarker.OnInitialised -= OnInitialised;
		}
	}
}
