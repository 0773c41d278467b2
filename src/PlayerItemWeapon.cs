/*
 * Weapon item asset holding inspector data for a weapon (type, tier, cost, familiarity required,
 * buildup name and large icon), exposed as read-only properties with no behaviour of its own.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item_Weapon", menuName = "Player Items/Weapon")]
public class PlayerItemWeapon : PlayerItemBaseSO
{
    [Header("Player Weapon")]
    [SerializeField] private string _buildupName;
    [SerializeField] private Constants.PlayerRelated.EPlayerWeaponType _weaponType;
    /// <summary>
    /// The 0 to 2 limit applies to the inspector slider only.
    /// </summary>
    [SerializeField] [Range(0,2)] private int _tier;
    [SerializeField] private int _cost = 1;
    [SerializeField] private int _familiarityRequired = 100;
    [SerializeField] private Sprite _iconBig = null;

    public string BuildupName => _buildupName;
    public Constants.PlayerRelated.EPlayerWeaponType WeaponType => _weaponType;

    public int Tier => _tier;
    public int Cost => _cost;
    public int FamiliarityRequired => _familiarityRequired;
    public Sprite IconBig => _iconBig;
}
