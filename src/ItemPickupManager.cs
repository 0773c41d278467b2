/*
 * Shows or hides each registered pickup according to whether the active save's moonhunger state
 * matches the item's required state. The check runs when an item registers and again whenever the
 * world data reports a state change.
 */
using System.Collections.Generic;

public class ItemPickupManager : Singleton<ItemPickupManager>
{
    private List<ItemPickup> _activeMoonhungerDependantItems = new List<ItemPickup>();

    public void RegisterMoonhungerDependantItem(ItemPickup item)
    {
        _activeMoonhungerDependantItems.Add(item);
        // Visibility is set immediately, so an item registered between change events still matches
        // the current save state.
        var active = SaveSystem.SavesHandler.ActiveSave.WorldData.MoonhungerActive == item.RequiredMoonhunger;
        item.gameObject.SetActive(active);
    }

    public void UnregisterMoonhungerDependantItem(ItemPickup item)
    {
        _activeMoonhungerDependantItems.Remove(item);
    }

    private void OnMoonhungerChanged(bool previous, bool changed)
    {
        for (int i = 0; i < _activeMoonhungerDependantItems.Count; i++)
        {
            var item = _activeMoonhungerDependantItems[i];
            // The previous value is ignored; only the new state decides each item's visibility.
            item.gameObject.SetActive(changed == item.RequiredMoonhunger);
        }
    }


    private void Awake()
    {
        RegisterSingleton(this);
    }

    private void Start()
    {
        SaveSystem.SavesHandler.ActiveSave.WorldData.OnMoonhungerStateChanged += OnMoonhungerChanged;
    }

    private void OnDestroy()
    {
        SaveSystem.SavesHandler.ActiveSave.WorldData.OnMoonhungerStateChanged -= OnMoonhungerChanged;
        ResetInstance();
    }
}
