/*
 * Consumable that turns the world's moonhunger state on or off, as set on the asset, and shows the
 * matching system message.
 */
using MoonscarsUI;
using UnityEngine;

[CreateAssetMenu(fileName = "Item_Consumable_Moonhunger", menuName = "Player Items/Consumable/Moonhunger")]
public class PlayerItemConsumableMoonhunger : PlayerItemConsumable
{
    [Header("Moonhunger")]
    [SerializeField] bool _setState;

    public override void UseConsumable()
    {
        base.UseConsumable();
        SaveSystem.SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(_setState);
        ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(_setState ? SystemMessagesSO.EMessageTemplate.MoonhungerOn : SystemMessagesSO.EMessageTemplate.MoonhungerOff);
    }

    /// <summary>
    /// Always reports not usable, whatever state the asset sets.
    /// </summary>
    public override bool GetIsUsable()
    {
        return false;
    }

}
