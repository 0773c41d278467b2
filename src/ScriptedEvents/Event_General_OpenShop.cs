/*
 * Opens the shop named by the assigned ShopSetupSO's ShopID. The node keeps running until the shop
 * window closes, and that callback completes it.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_OpenShop : EventBase
    {
        [SerializeField]
        private ShopSetupSO _shop;

        /// <summary>
        /// The label reads &lt;empty&gt; when no shop asset is assigned.
        /// </summary>
        public override string WindowLabel => "Shop: " + (_shop != null ? _shop.ShopID : "<empty>");

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            Singleton<MoonscarsUI.ScreenUIController>.Instance.ShowShop(_shop.ShopID, OnShopClosed);
        }

        private void OnShopClosed()
        {
            CompleteEvent();
        }
    }
}
