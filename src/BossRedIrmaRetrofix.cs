/*
 * A one-off save correction run at scene start: if the save says Red Irma is dead but the moon is
 * not Defeated, or moonhunger is still active, it rewrites the moon state. The object then
 * destroys itself whether or not the correction applied.
 */
using UnityEngine;
using SaveSystem;

public class BossRedIrmaRetrofix : MonoBehaviour
{
    private void Start()
    {
        SaveData activeSave = SavesHandler.ActiveSave;
        bool? flagValue = activeSave.GlobalFlags.GetFlagValue<bool>("APEX/RedIrmaIsDead");
        if (flagValue.HasValue && flagValue.Value && (activeSave.WorldData.MoonStatus != WorldData.EMoonStatus.Defeated || activeSave.WorldData.MoonhungerActive))
        {
            // Sets the status to Default, then turns moonhunger off, then sets Defeated. The last
            // status written is Defeated.
            activeSave.WorldData.SetMoonStatus(WorldData.EMoonStatus.Default);
            activeSave.WorldData.SetMoonhungerActive(value: false);
            activeSave.WorldData.SetMoonStatus(WorldData.EMoonStatus.Defeated);
            Debug.Log("<color=green>RETROFIX:</color> applying defeated moon when irma already dead but moon is still not");
        }
        Destroy(base.gameObject);
    }
}
