/*
 * Item asset holding two shop-sale settings: a global flag name and whether the shop closes when
 * the card is sold.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item_ContactCard_New", menuName = "Player Items/Contact Card")]
public class PlayerItemContactCard : PlayerItemBaseSO
{
    [Header("Contact Card")]
    [SerializeField][GlobalFlag] string _flagSetOnSold;
    [SerializeField] bool _shouldCloseShopOnSold;

    public string FlagSetOnSold => _flagSetOnSold;
    public bool ShouldCloseShopOnSold => _shouldCloseShopOnSold;
}
