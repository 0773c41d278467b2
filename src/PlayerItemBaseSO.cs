/*
 * Base ScriptableObject for player items. It holds a serialized GUID used as the save key, display
 * text, icon, category, a stack flag and shop pricing, plus localized name and description
 * lookups.
 */
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "Item_New", menuName = "Player Items/Base")]
public class PlayerItemBaseSO : ScriptableObject
{
public enum EPlayerItemCategory
    {
        Hidden = 0,
        Spell,
        StoryItem,
        Amulet,
        Consumable,
        Weapon,
    }

    [SerializeField][HideInInspector] string _guid = string.Empty;

    public string ItemGUID => _guid;

    public string Name;
    public string Description;
    public Sprite Icon;
    public EPlayerItemCategory Category;
    public bool Stackable;
    [Header("Shop")]
    public Constants.Progression.ECurrencyType ShopCurrencyType;
    public int ShopBuyPrice;
    public int ShopSellPrice;

    public string NameLocalized 
    { 
        get 
        { 
            // Falls back to the raw Name when I2 Localization returns null for the term, so an
            // untranslated term still shows text.
            string nameLocalized = LocalizationManager.GetTermTranslation(Name);
            return (nameLocalized != null ? nameLocalized : Name);
        }
    }
    public string DescriptionLocalized
    {
        get
        {
            string descriptionLocalized = LocalizationManager.GetTermTranslation(Description);
            return (descriptionLocalized != null ? descriptionLocalized : Description);
        }
    }
}
