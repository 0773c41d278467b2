using Host;
using MoonscarsUI;
using SaveSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Items and progression (J27 to J33): pickups, the inventory screen, consumables, spells, the
    /// skill tree, the shop and the save points, played in the world entered from the start.
    /// </summary>
    public class ItemsTests : ItemsWorld
    {
        [Fact]
        public void J27_PickupsGoToInventoryAndSave()
        {
            PlayerController player = EnterWorld();
            int gold = PlayerInventory.GoldCurrent;
            int glands = PlayerInventory.GlandsCurrent;

            GoldPickup goldPickup = PlaceAtPlayer<GoldPickup>(player, "GoldPickup", ("_goldAmount", 35), ("_guid", "gold-1"));
            HoldUse();
            Assert.False(goldPickup);
            Assert.Equal(gold + 35, PlayerInventory.GoldCurrent);

            PlaceAtPlayer<GlandPickup>(player, "GlandPickup", ("_glandAmount", 2));
            HoldUse();
            Assert.Equal(glands + 2, PlayerInventory.GlandsCurrent);

            // An item goes to the inventory and its reward panel opens; submit closes it.
            PlayerItemBaseSO amulet = AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.AmuletGuid);
            PlaceAtPlayer<ItemPickup>(player, "ItemPickup", ("_item", amulet), ("_guid", "item-1"));
            HoldUse();
            Assert.True(PlayerInventory.IsItemOwned(amulet));
            NewItemPanel panel = Object.FindObjectOfType<NewItemPanel>();
            Assert.NotNull(panel);
            Engine.Step(40);
            Type("enter");
            Assert.False(panel.gameObject.activeSelf);

            PlaceAtPlayer<AbilityPickup>(player, "AbilityPickup", ("_isGauntlet", true));
            HoldUse();
            Assert.True(SavesHandler.ActiveSave.PlayerData.Upgrade_Gauntlet);

            // An upgrade counts towards the health bonus and says so in a popup.
            int healthBonuses = SavesHandler.ActiveSave.PlayerData.CollectiblesFoundCountMaxHP;
            PlaceAtPlayer<BonusPickup>(player, "BonusPickup", ("_upgradeType", Constants.Progression.EPlayerUpgradeTypes.Health), ("_guid", "bonus-1"));
            HoldUse();
            Assert.Equal(healthBonuses + 1, SavesHandler.ActiveSave.PlayerData.CollectiblesFoundCountMaxHP);
            Assert.True(GenericPopupWindow.IsAnyActive);
            Engine.Step(40);
            Type("enter");
            Assert.False(GenericPopupWindow.IsAnyActive);

            // What was taken stays taken: the same pickups placed again are gone at once.
            Assert.False(PlaceAtPlayer<GoldPickup>(player, "GoldPickup", ("_guid", "gold-1")));
            Assert.False(PlaceAtPlayer<ItemPickup>(player, "ItemPickup", ("_item", amulet), ("_guid", "item-1")));
            Assert.False(PlaceAtPlayer<AbilityPickup>(player, "AbilityPickup", ("_isGauntlet", true)));
            Assert.False(PlaceAtPlayer<BonusPickup>(player, "BonusPickup", ("_guid", "bonus-1")));
            Assert.Equal(gold + 35, PlayerInventory.GoldCurrent);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J30_EquippedSpellCastsWithCostAndCooldown()
        {
            PlayerController player = EnterWorld();
            PlayerItemSpell spell = (PlayerItemSpell)AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.SpellGuid);
            PlayerInventory.AddItemToInventory(spell);
            PlayerInventory.EquipSpell(spell, 0);
            Transform hudSlot = Object.FindObjectOfType<ItemsHUDController>().transform.Find("Spells/Spell0");
            Assert.Same(spell.Icon, hudSlot.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite);

            Engine.Tap("u");
            Engine.Step(2);
            // The clip reaches its events: the cost becomes mana debt and the cooldown runs.
            player.gameObject.SendMessage("OnAnimationCallbackSpellStartAnimation");
            player.gameObject.SendMessage("OnAnimationCallbackSpellDoAction");
            Assert.Equal(100, PlayerInventory.ManaDebt);
            Engine.Step(2);
            Assert.True(hudSlot.Find("Cooldown").GetComponent<UnityEngine.UI.Image>().fillAmount > 0f);

            // Still cooling down: the second press is refused and the HUD shows it.
            Engine.Tap("u");
            Engine.Step(2);
            Assert.True(hudSlot.Find("NotReady").gameObject.activeSelf);
            Assert.Equal(100, PlayerInventory.ManaDebt);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J29_ConsumablesUsedFromInventoryHealAndRestoreMana()
        {
            PlayerController player = EnterWorld();
            PlayerItemBaseSO health = AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.HealthPotionGuid);
            PlayerItemBaseSO mana = AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.ManaPotionGuid);
            PlayerInventory.AddItemToInventory(health);
            PlayerInventory.AddItemToInventory(mana);
            HealthEntity hp = player.HealthEntity;
            hp.SetHP(hp.MaxHP - 60);

            // The inventory opens on its spells; the first opening shows its tutorial a moment
            // later, which submit closes; the story tab lists the potions.
            Type("tab");
            Engine.Step(40);
            Type("enter", "z", "enter");
            Assert.Equal(hp.MaxHP - 20, hp.CurrentHP);
            Assert.False(PlayerInventory.IsItemOwned(health));

            // Spent spells leave a mana debt; the mana potion pays it off.
            Type("tab");
            PlayerInventory.AddManaDebt(150);
            Type("tab", "enter");
            Assert.Equal(0, PlayerInventory.ManaDebt);
            Assert.False(PlayerInventory.IsItemOwned(mana));
            Assert.Empty(Errors);
        }

        [Fact]
        public void J28_InventoryEquipsSpellAndAmuletByTwoStepPick()
        {
            EnterWorld();
            PlayerItemSpell spell = (PlayerItemSpell)AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.SpellGuid);
            PlayerItemAmulet amulet = (PlayerItemAmulet)AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.AmuletGuid);
            PlayerInventory.AddItemToInventory(spell);
            PlayerInventory.AddItemToInventory(amulet);
            PlayerInventory.AddItemToInventory(AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.BuffGuid));

            Type("tab");
            Engine.Step(40);
            Type("enter");
            InventoryItemDetailView details = Object.FindObjectOfType<InventoryItemDetailView>();
            Assert.Equal("Bolt", details.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            // The grid lays its items out in rows: right reaches the next one.
            Type("right");
            Assert.Equal("Ward", details.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

            // Pick the spell in the grid, then the slot it goes to.
            Type("left", "enter", "enter");
            Assert.Same(spell, PlayerInventory.SpellsEquipped[0]);

            // The amulets tab: the same two steps, to the third slot of the row, then the
            // alternate input takes it off again.
            Type("c", "enter", "right", "right", "enter");
            Assert.Same(amulet, PlayerInventory.AmuletsEquipped[2]);
            Type("x");
            Assert.False(PlayerInventory.IsAmuletEquipped(amulet));
            Assert.Empty(Errors);
        }

        [Fact]
        public void J32_ShopSellsForItsCurrencyAndKeepsStock()
        {
            PlayerController player = EnterWorld();
            PlayerItemBaseSO health = AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.HealthPotionGuid);
            PlayerItemBaseSO mana = AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.ManaPotionGuid);
            PlayerInventory.AddGoldCurrentInstance(100);
            int gold = PlayerInventory.GoldCurrent;

            // Using the shopkeeper runs its event tree, whose node opens the shop and completes
            // when it closes.
            ScriptedEvents.EventTreeSO tree = ScriptableObject.CreateInstance<ScriptedEvents.EventTreeSO>();
            NodeTree.NodeInfo open = tree.CreateNewNode<ScriptedEvents.Event_General_OpenShop>(Vector2.zero);
            Engine.SetField(open.Node, "_shop", AssetDatabaseSO.Instance.ShopSetups.GetShopDataDefault(ItemsContent.ShopId));
            tree.SetStartingNode(open);
            ScriptedEvents.EventTreeTrigger shopkeeper = PlaceAtPlayer<ScriptedEvents.EventTreeTrigger>(player, "Shopkeeper",
                ("_eventTree", tree), ("_triggerActionType", ScriptedEvents.EventTreeTrigger.ETriggerActionType.OnUse));
            HoldUse();
            Engine.Step(40);
            ShopController shop = Object.FindObjectOfType<ShopController>();
            Assert.NotNull(shop);

            // Two potions in stock: buy one (its price still shows), then the other, then none is
            // left to buy.
            Type("enter");
            Assert.StartsWith("30 ", GameObject.Find("Price").GetComponent<TMPro.TextMeshProUGUI>().text);
            Type("enter", "enter");
            Assert.Equal(gold - 60, PlayerInventory.GoldCurrent);
            Assert.Equal(2, PlayerInventory.GetItemAmount(health));
            ShopDatas.ShopDataRaw stock = SavesHandler.ActiveSave.ShopsData.GetShopDataRaw(ItemsContent.ShopId).Value;
            Assert.Equal(0, stock.ShopEntries[0].OwnedAmount);

            // The mana potion costs glands, which the player has none of.
            Type("enter");
            Assert.False(PlayerInventory.IsItemOwned(mana));

            Type("escape");
            Assert.False(shop.gameObject.activeSelf);
            Assert.False(shopkeeper.EventTreeInstance);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J33_SavePointHealsSavesAndTravels()
        {
            PlayerController player = EnterWorld();
            HealthEntity hp = player.HealthEntity;
            hp.SetHP(hp.MaxHP - 50);
            PlayerInventory.AddManaDebt(100);
            SavePoint savePoint = PlaceSavePoint(player, ItemsContent.HubSavePoint);

            HoldUse();
            Assert.Equal(hp.MaxHP, hp.CurrentHP);
            Assert.Equal(0, PlayerInventory.ManaDebt);
            SaveData onDisk = SavesHandler.Load(SavesHandler.SaveName);
            Assert.Equal((Vector2)savePoint.transform.position, onDisk.PlayerData.GetControlledPlayerInstanceData().Position);
            Assert.Equal(ItemsContent.HubSavePoint, onDisk.PlayerData.GetControlledPlayerInstanceData().SavePointGUID);

            // The menu opens on travel, after the first-time tutorial that submit closes: into the
            // list, down to the group of the depths, into it, and its first point.
            SavePointPanel panel = Object.FindObjectOfType<SavePointPanel>();
            Assert.NotNull(panel);
            Engine.Step(40);
            Type("enter", "right", "down", "enter", "enter");
            Assert.False(panel.gameObject.activeSelf);
            Vector2 chasms = AssetDatabaseSO.Instance.SavePointsDatabase.GetSavePointInfo(ItemsContent.ChasmsSavePoint).Value.PositionTeleport;
            Assert.True(Vector2.Distance(chasms, player.transform.position) < 0.05f, "Expected the player at " + chasms + ", got " + player.transform.position);
            Assert.Equal(ItemsContent.ChasmsSavePoint, SavesHandler.Load(SavesHandler.SaveName).PlayerData.GetControlledPlayerInstanceData().SavePointGUID);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J31_SkillTreeLearnsSpellsForGoldAtSavePoint()
        {
            PlayerController player = EnterWorld();
            PlayerItemSpell bolt = (PlayerItemSpell)AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.SpellGuid);
            PlayerItemSpell boltUpgrade = (PlayerItemSpell)AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.SpellUpgradeGuid);
            PlayerInventory.AddGoldCurrentInstance(200);
            int gold = PlayerInventory.GoldCurrent;
            // The player has opened the inventory before.
            TutorialController.Instance.InventoryFirstTimeOpened = true;
            PlaceSavePoint(player, ItemsContent.HubSavePoint);
            HoldUse();
            Engine.Step(40);

            // Past the save point's tutorial, down to learning spells, into it: the character menu
            // opens on the skill tree with its first node chosen; the hold starts once the node
            // is chosen again after the menu has settled.
            Type("enter", "down", "enter", "enter");
            Engine.Step(30);
            Type("right", "left");

            // Holding submit on the bolt buys it; its upgrade is then open to learn.
            Engine.Press("enter");
            Engine.Step(90);
            Engine.Release("enter");
            Engine.Step(2);
            Assert.True(PlayerInventory.IsItemOwned(bolt));
            Assert.Equal(gold - bolt.ShopCost, PlayerInventory.GoldCurrent);
            MoonscarsUI.SkillTreeNode upgradeNode = System.Array.Find(Object.FindObjectsOfType<MoonscarsUI.SkillTreeNode>(), n => n.Spell == boltUpgrade);
            Assert.Equal(MoonscarsSkillTree.SkillTreeSO.ESpellState.Available, upgradeNode.Availability);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// The save point menu's paid services, bought by holding submit: a reinforcement for
        /// glands, and the moonrite that turns moonhunger off for one more.
        /// </summary>
        [Fact]
        public void SavePointMenuReinforcesAndAlleviatesMoonhunger()
        {
            PlayerController player = EnterWorld();
            PlayerInventory.AddGlands(3);
            // A player past the cloning and graves tutorials, under moonhunger.
            SavesHandler.ActiveSave.WorldData.CloneMachineUsedCount = 1;
            SavesHandler.ActiveSave.PlayerData.TutorialGravesShowed = true;
            SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(true);
            SavesHandler.ActiveSave.PlayerData.TutorialMoonhungerShowed = true;
            PlaceSavePoint(player, ItemsContent.ChasmsSavePoint);
            HoldUse();
            Engine.Step(40);

            // Past the tutorial, down to reinforce, over to the ichor bonus beside it, held.
            Type("enter", "down", "right");
            HoldSubmit();
            Assert.Equal(WorldData.EReinforcementType.Ichor, SavesHandler.ActiveSave.WorldData.GetSavePointReinforcement(ItemsContent.ChasmsSavePoint));
            Assert.Equal(2, PlayerInventory.GlandsCurrent);

            // Back to the categories, down twice to the moonrite, into it, held.
            Assert.True(SavesHandler.ActiveSave.WorldData.MoonhungerActive);
            Type("left", "down", "down", "enter");
            HoldSubmit();
            Assert.False(SavesHandler.ActiveSave.WorldData.MoonhungerActive);
            Assert.Equal(1, PlayerInventory.GlandsCurrent);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// A pickup behind a story flag shows only once the flag is set; a shop that has neither
        /// saved stock nor a setup closes at once and still hands back to its opener.
        /// </summary>
        [Fact]
        public void FlaggedPickupsWaitForTheirFlagAndUnknownShopsClose()
        {
            PlayerController player = EnterWorld();
            PlayerItemBaseSO amulet = AssetDatabaseSO.Instance.ItemList.Find(ItemsContent.AmuletGuid);
            Assert.False(PlaceAtPlayer<ItemPickup>(player, "ItemPickup", ("_item", amulet), ("_flagCheck", "amulet_revealed")));
            SavesHandler.ActiveSave.GlobalFlags.SetFlag("amulet_revealed", true);
            Assert.True(PlaceAtPlayer<ItemPickup>(player, "ItemPickup", ("_item", amulet), ("_flagCheck", "amulet_revealed")));

            bool closed = false;
            ScreenUIController.Instance.ShowShop("shop_unknown", () => closed = true);
            Assert.True(closed);
            Assert.Single(Errors);
            Assert.False(Object.FindObjectOfType<ShopController>());
        }
    }
}
