/*
 * Consumable that heals the player by a serialized amount and is usable only while the player's
 * current HP is below maximum.
 */
using UnityEngine;
using MoonscarsUI;

[CreateAssetMenu(fileName = "Item_Consumable_Health", menuName = "Player Items/Consumable/Health")]
public class PlayerItemConsumableHealth : PlayerItemConsumable
{
    [Header("Consumable Health")]
    [SerializeField] int _health;

    public override void UseConsumable()
    {
        base.UseConsumable();
        // Reads the player through SceneController, so a player must exist when this is used.
        SceneController.Instance.Player.HealthEntity.TakeHeal(_health);
    }

    public override bool GetIsUsable()
    {
        HealthEntity healthEntity = SceneController.Instance.Player.HealthEntity;
        return healthEntity.CurrentHP < healthEntity.MaxHP;
    }
}
