/*
 * Marks one map area as discovered in the active save when the player enters the linked trigger,
 * then shows a system message and an optional localized name announcement, and destroys its own
 * game object. Awake subscribes to the trigger and removes the object at once if the save already
 * records the area; OnDestroy unsubscribes.
 */
using MoonscarsUI;
using SaveSystem;
using UnityEngine;

public class MapAreaUnlocker : MonoBehaviour
{
	[SerializeField]
	private PlayerTrigger _trigger;

	[SerializeField]
	private int _index = -1;

	[SerializeField]
	private string _nameAnnouncement;

	[SerializeField]
	private Collider2D _collider;

	private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
	{
		WorldData worldData = SavesHandler.ActiveSave.WorldData;
		if (worldData.GetIsMapAreaDiscovered(_index))
		{
			Debug.LogWarning($"MapAreaUnlocker::OnPlayerEnter() - trying to unlock area with index {_index} and gameobject name {base.gameObject.name} - but its already unlocked");
			// Returning here skips the Destroy, so the object stays and each later entry logs
			// again.
			return;
		}
		worldData.SetMapAreaDiscovered(_index);
		Singleton<ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MapAreaDiscovered);
		// With no name set, only the generic message shows.
		if (!string.IsNullOrEmpty(_nameAnnouncement))
		{
			Singleton<ScreenUIController>.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MapAreaDiscovered, _nameAnnouncement.ToLocalized());
		}
		Object.Destroy(base.gameObject);
	}

	private void Awake()
	{
		_trigger.OnPlayerEnter += OnPlayerEnter;
		if (SavesHandler.ActiveSave.WorldData.GetIsMapAreaDiscovered(_index))
		{
			Object.Destroy(base.gameObject);
		}
	}

	private void OnDestroy()
	{
		_trigger.OnPlayerEnter -= OnPlayerEnter;
	}
}
