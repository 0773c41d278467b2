/*
 * Sets up an item slot for a shop. The button is clickable but not pickable, the count shown is
 * the given amount rather than the inventory amount, and hold input can be disabled for each item.
 */
namespace MoonscarsUI
{
    public class ButtonItemPickableShop : ButtonItemPickable
    {
        public void InitAsShopItem(PlayerItemBaseSO item, int amount, bool holdDisabled)
        {
            Init(item, false, true, false);

            if (item != null && item.Stackable)
            {
                _amountText.text = amount.ToString();
                _amountText.gameObject.SetActive(true);
                _amountTextBackground.SetActive(true);
            }
            else
            {
                _amountText.gameObject.SetActive(false);
                _amountTextBackground.SetActive(false);
            }

            _buttonComponent.SetHoldDisabled(holdDisabled);
        }
    }
}
