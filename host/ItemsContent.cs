/*
 * Builds the item, shop and save point assets, then fills the HUD's reward popup, generic popup,
 * shop window, save point menu and skill tree by creating objects and writing their private fields
 * through Engine.SetField and SceneKit.Set. The guid constants are the shared keys: AddAssets
 * registers items under them, and the skill tree later looks the spells up by the same guids
 * through AssetDatabaseSO.Instance. So AddAssets has to run on that instance before BuildScreenUI.
 * UI parts are placed at fixed local offsets. Panels that must stay hidden are switched off only
 * after their fields are set.
 */
using System.Collections.Generic;
using MoonscarsUI;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The items and progression content: the items that the item list names (potions, a spell, an
    /// amulet), a shopkeeper's stock, and the HUD scene's reward popup, generic popup and shop
    /// window.
    /// </summary>
    public static class ItemsContent
    {
        /// <summary>
        /// Item&lt;T&gt; stores each of these guids both as the asset's object name and as its
        /// _guid field, and FillSkillTree finds the three spells again by them.
        /// </summary>
        public const string HealthPotionGuid = "item_consumable_health";
        public const string ManaPotionGuid = "item_consumable_mana";
        public const string SpellGuid = "item_spell_bolt";
        public const string AmuletGuid = "item_amulet_guard";
        public const string SpellUpgradeGuid = "item_spell_bolt_2";
        public const string BuffGuid = "item_spell_ward";
        /// <summary>
        /// ShopId becomes the ShopID of the one shop setup that AddAssets builds.
        /// </summary>
        public const string ShopId = "shop_vladislava";
        /// <summary>
        /// The save point records and the Depths group refer to save points by these guids. The hub
        /// is in no group; the other two are the group's members.
        /// </summary>
        public const string HubSavePoint = "savePoint_hub";
        public const string ChasmsSavePoint = "savePoint_d02b126f-2d4d-41be-8770-43d983fb2a82";
        public const string BoneyardSavePoint = "savePoint_02132c65-ebde-4b19-afad-be9c5caa5cbb";

        /// <summary>
        /// The items and the shop setups that the asset database holds. The potions are listed
        /// under the inventory's story tab, where a submit uses them.
        /// </summary>
        public static void AddAssets(AssetDatabaseSO database)
        {
            // The health potion is stackable and costs 30. ShopCurrencyType is not set here, so it
            // keeps whatever value the new asset starts with. Its _health field is 40.
            PlayerItemConsumableHealth health = Item<PlayerItemConsumableHealth>(HealthPotionGuid, "Health potion", PlayerItemBaseSO.EPlayerItemCategory.StoryItem);
            health.Stackable = true;
            health.ShopBuyPrice = 30;
            Engine.SetField(health, "_health", 40);

            // The mana potion is priced differently from the health potion: 2 in the gland
            // currency. It also sets _mana to 100 and _affectDebt to true.
            PlayerItemConsumableMana mana = Item<PlayerItemConsumableMana>(ManaPotionGuid, "Mana potion", PlayerItemBaseSO.EPlayerItemCategory.StoryItem);
            mana.Stackable = true;
            mana.ShopBuyPrice = 2;
            mana.ShopCurrencyType = Constants.Progression.ECurrencyType.Gland;
            Engine.SetField(mana, "_mana", 100);
            Engine.SetField(mana, "_affectDebt", true);

            // The base spell sets only its cooldown fields: 100 cooldown points and a cooldown
            // time of 2.
            PlayerItemSpell spell = Item<PlayerItemSpell>(SpellGuid, "Bolt", PlayerItemBaseSO.EPlayerItemCategory.Spell);
            Engine.SetField(spell, "_cooldownPointsTotal", 100);
            Engine.SetField(spell, "_cooldownTime", 2f);

            // The upgrade refers to the bolt asset through _spellToReplace, so the bolt must be
            // created first. It is upgrade level 1 with a shop cost of 150.
            PlayerItemSpell spellUpgrade = Item<PlayerItemSpell>(SpellUpgradeGuid, "Bolt II", PlayerItemBaseSO.EPlayerItemCategory.Spell);
            Engine.SetField(spellUpgrade, "_spellToReplace", spell);
            Engine.SetField(spellUpgrade, "_upgradeLevel", 1);
            Engine.SetField(spellUpgrade, "_shopCost", 150);
            Engine.SetField(spellUpgrade, "_cooldownPointsTotal", 100);

            // Only _isBuff is set on the ward; every other field keeps the asset's defaults.
            PlayerItemSpell buff = Item<PlayerItemSpell>(BuffGuid, "Ward", PlayerItemBaseSO.EPlayerItemCategory.Spell);
            Engine.SetField(buff, "_isBuff", true);

            // The amulet gets an empty modifier array and an empty conflict list rather than
            // leaving those fields unset.
            PlayerItemAmulet amulet = Item<PlayerItemAmulet>(AmuletGuid, "Guard amulet", PlayerItemBaseSO.EPlayerItemCategory.Amulet);
            Engine.SetField(amulet, "_modifiersEquipped", new UnitModifierBase[0]);
            Engine.SetField(amulet, "_conflictingAmulets", new List<PlayerItemAmulet>());

            // All six items are registered on the database's item list. FillSkillTree depends on
            // the three spells being findable there afterwards.
            foreach (PlayerItemBaseSO item in new PlayerItemBaseSO[] { health, mana, spell, spellUpgrade, buff, amulet })
            {
                database.ItemList.Register(item);
            }

            // One shop setup stocks the two potions: health with OwnedAmount 2 and mana with 1,
            // both with VendorCanSell set.
            ShopSetupSO shop = ScriptableObject.CreateInstance<ShopSetupSO>();
            shop.name = "ShopSetup_Vladislava";
            shop.ShopID = ShopId;
            shop.VendorName = Constants.Localization.EShopNames.Vladislava;
            shop.ShopEntries = new[]
            {
                new ShopSetupSO.ShopEntry { Item = health, VendorCanSell = true, OwnedAmount = 2 },
                new ShopSetupSO.ShopEntry { Item = mana, VendorCanSell = true, OwnedAmount = 1 },
            };
            // A new shop database is assigned to database.ShopSetups, replacing whatever it held,
            // with this shop as its only default.
            ShopSetupDatabaseSO shops = ScriptableObject.CreateInstance<ShopSetupDatabaseSO>();
            shops.name = "ShopSetup_Dictionary";
            shops.ShopDataDefaults = new[] { shop };
            database.ShopSetups = shops;

            AddSavePointPlaces(database.SavePointsDatabase);
        }

        /// <summary>
        /// Where the save points stand in the world and what their reinforcements cost; the two
        /// outside the hub are travelled to through their group.
        /// </summary>
        private static void AddSavePointPlaces(SavePointsDatabaseSO savePoints)
        {
            // The three records are built in hub, chasms, boneyard order, at x positions 12, 60
            // and 120.
            List<SavePointsDatabaseSO.SavePointInfo> infos = new List<SavePointsDatabaseSO.SavePointInfo>
            {
                SavePointPlace(HubSavePoint, "Hub", new Vector2(12f, 3f)),
                SavePointPlace(ChasmsSavePoint, "Bloody Chasms", new Vector2(60f, -4f)),
                SavePointPlace(BoneyardSavePoint, "Boneyard", new Vector2(120f, 2f)),
            };
            // SetField assigns these new lists to the save point database, so any records it held
            // before are replaced, not extended.
            Engine.SetField(savePoints, "_savePointInfos", infos);
            Engine.SetField(savePoints, "_savePointGroupInfos", new List<SavePointsDatabaseSO.SavePointGroupInfo>
            {
                new SavePointsDatabaseSO.SavePointGroupInfo { GroupName = "Depths", SavePointGUIDs = new[] { ChasmsSavePoint, BoneyardSavePoint } },
            });
        }

        /// <summary>
        /// Every save point gets the same reinforcement costs: 1 BP, 1 Ichor and 50 Gland.
        /// </summary>
        private static SavePointsDatabaseSO.SavePointInfo SavePointPlace(string guid, string name, Vector2 position)
        {
            return new SavePointsDatabaseSO.SavePointInfo
            {
                GUID = guid,
                Name = name,
                Position = position,
                ReinforcementCostBP = 1,
                ReinforcementCostIchor = 1,
                ReinforcementCostGland = 50,
            };
        }

        /// <summary>
        /// Shared setup for every item. It creates an instance of T and uses the guid as the object
        /// name, the _guid value and the placeholder icon's key. The display name fills both Name
        /// and Description. For example, Item&lt;PlayerItemSpell&gt;(SpellGuid, "Bolt", Spell)
        /// gives an asset named item_spell_bolt whose Name and Description are both "Bolt". Callers
        /// then set the fields specific to the type.
        /// </summary>
        private static T Item<T>(string guid, string name, PlayerItemBaseSO.EPlayerItemCategory category) where T : PlayerItemBaseSO
        {
            T item = ScriptableObject.CreateInstance<T>();
            item.name = guid;
            item.Name = name;
            item.Description = name;
            item.Category = category;
            item.Icon = SceneKit.Placeholder(guid);
            Engine.SetField(item, "_guid", guid);
            return item;
        }

        /// <summary>
        /// The HUD scene's reward popup (the new item panel that the scene already holds), the
        /// generic popup and the shop window, each saved inactive.
        /// </summary>
        public static void BuildScreenUI(ScreenUIController controller, Transform root)
        {
            // Transform.Find with a plain name searches only root's direct children, so
            // NewItemPanel and SavePointPanel must sit directly under root. The generic popup and
            // the shop are created here and stored on the controller.
            FillNewItemPanel(root.Find("NewItemPanel").GetComponent<NewItemPanel>());
            SceneKit.Set(controller, "_genericPopupWindow", BuildGenericPopup(root));
            SceneKit.Set(controller, "_shopController", BuildShop(root));
            FillSavePointPanel(root.Find("SavePointPanel").GetComponent<SavePointPanel>());
            // Passing true lets FindObjectOfType return a SkillTreeController on an inactive
            // object, such as a closed character menu.
            FillSkillTree(Object.FindObjectOfType<SkillTreeController>(true));
        }

        /// <summary>
        /// The character menu's skill tree: the spell tree (the bolt, then its upgrade) shown when
        /// the tab opens, and the buff tree (the ward), each a tree asset with its start node and
        /// the node buttons that show it.
        /// </summary>
        private static void FillSkillTree(SkillTreeController skillTree)
        {
            // The spells are read from AssetDatabaseSO.Instance, not from a passed-in database.
            // They are found only if AddAssets registered them on that same instance.
            ItemListSO items = AssetDatabaseSO.Instance.ItemList;
            // Inactive categories are included. Only a category whose object name is exactly
            // "Spells" gets the bolt chain; every other category gets the ward chain.
            foreach (SkillTreeCategoryManager category in skillTree.GetComponentsInChildren<SkillTreeCategoryManager>(true))
            {
                if (category.name == "Spells")
                {
                    FillSkillTreeCategory(category, MoonscarsSkillTree.SkillTreeStartNode.EType.Spells,
                        (PlayerItemSpell)items.Find(SpellGuid), (PlayerItemSpell)items.Find(SpellUpgradeGuid));
                    // The tab opens on its spell tree.
                    category.gameObject.SetActive(true);
                }
                else
                {
                    FillSkillTreeCategory(category, MoonscarsSkillTree.SkillTreeStartNode.EType.Buffs, (PlayerItemSpell)items.Find(BuffGuid));
                }
            }
        }

        /// <summary>A chain of spells from the tree's start, each learnt once the one before is.</summary>
        private static void FillSkillTreeCategory(SkillTreeCategoryManager category, MoonscarsSkillTree.SkillTreeStartNode.EType type, params PlayerItemSpell[] chain)
        {
            // Two structures are built side by side: the tree asset, holding a start node and one
            // linked node per spell, and one UI button per spell that points back to the previous
            // button.
            MoonscarsSkillTree.SkillTreeSO tree = ScriptableObject.CreateInstance<MoonscarsSkillTree.SkillTreeSO>();
            tree.name = "SkillTree_" + type;
            // previous starts as the start node, so the first spell's node links from it and each
            // later node links from the one before.
            NodeTree.NodeInfo previous = tree.CreateNewNode<MoonscarsSkillTree.SkillTreeStartNode>(Vector2.zero);
            Engine.SetField(previous.Node, "_type", type);

            Transform t = category.transform;
            List<SkillTreeNode> nodes = new List<SkillTreeNode>();
            SkillTreeNode previousButton = null;
            for (int i = 0; i < chain.Length; i++)
            {
                // In the asset, tree node i sits at x = i * 100, so 0 for the first spell and 100
                // for the second. Each node gets an empty availability set.
                NodeTree.NodeInfo info = tree.CreateNewNode<MoonscarsSkillTree.SkillTreeNode>(new Vector2(i * 100f, 0f));
                Engine.SetField(info.Node, "_spell", chain[i]);
                Engine.SetField(info.Node, "_availabilitySet", new PlayerItemSpell[0]);
                tree.CreateNewLink(previous, info);
                previous = info;

                // On screen, node i sits at x = -200 + i * 150, so the bolt is at -200 and Bolt II
                // at -50.
                GameObject go = SceneKit.Ui("Node" + i, t, -200f + i * 150f, 0f, typeof(Image));
                ButtonExpanded button = go.AddComponent<ButtonExpanded>();
                // The node's button works by holding, and its Fill child shows the hold progress.
                SceneKit.Set(button, "_useHold", true);
                SceneKit.Set(button, "_progressFillImage", SceneKit.Ui("Fill", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>());
                SkillTreeNode node = go.AddComponent<SkillTreeNode>();
                SceneKit.Set(node, "_spell", chain[i]);
                // This mirrors the tree link on the button side. The first node gets an empty
                // array; each later node gets the node built in the previous iteration.
                SceneKit.Set(node, "_prevoiusNodes", previousButton != null ? new[] { previousButton } : new SkillTreeNode[0]);
                SceneKit.Set(node, "_iconImage", SceneKit.Ui("Icon", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>());
                SceneKit.Set(node, "_borderImage", SceneKit.Ui("Border", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>());
                SceneKit.Set(node, "_button", button);
                SceneKit.Set(node, "_levelText", SceneKit.Text("Level", go.transform, 0f, -30f, ""));
                // Substring(1) drops the leading underscore to make the child's name, so
                // "_redFlash" becomes a child called "redFlash". Each of the three parts starts
                // hidden.
                foreach (string part in new[] { "_redFlash", "_highlight", "_lockedImage" })
                {
                    GameObject partGo = SceneKit.Ui(part.Substring(1), go.transform, 0f, 0f, typeof(Image));
                    partGo.SetActive(false);
                    SceneKit.Set(node, part, partGo);
                }
                nodes.Add(node);
                // previousButton is updated only after the node is complete, so the next
                // iteration's _prevoiusNodes points at this node.
                previousButton = node;
            }

            // Each node leads to its neighbours along the chain.
            for (int i = 0; i < nodes.Count; i++)
            {
                // Navigation is explicit along the chain. With two nodes, node 0 moves right to
                // node 1 and node 1 moves left to node 0; the outer ends are null, so selection
                // stops there.
                ButtonExpanded button = nodes[i].GetComponent<ButtonExpanded>();
                button.navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnLeft = i > 0 ? nodes[i - 1].GetComponent<ButtonExpanded>() : null,
                    selectOnRight = i + 1 < nodes.Count ? nodes[i + 1].GetComponent<ButtonExpanded>() : null,
                };
            }

            // The ScrollRect is added to the category object itself. ScrollLB and ScrollRT are
            // empty marker transforms at opposite corners, (-400, -300) and (400, 300).
            ScrollRect scroll = category.gameObject.AddComponent<ScrollRect>();
            SceneKit.Set(category, "_scrollRect", scroll);
            SceneKit.Set(category, "_scrollLB", SceneKit.Ui("ScrollLB", t, -400f, -300f).transform);
            SceneKit.Set(category, "_scrollRT", SceneKit.Ui("ScrollRT", t, 400f, 300f).transform);
            SceneKit.Set(category, "_nodeList", nodes);
            SceneKit.Set(category, "_skillTreeData", tree);
            // There is one line colour for each state: owned is white, available is gray and
            // locked is black.
            SceneKit.Set(category, "_lineColorOwned", Color.white);
            SceneKit.Set(category, "_lineColorAvailable", Color.gray);
            SceneKit.Set(category, "_lineColorLocked", Color.black);
        }

        /// <summary>
        /// The save point menu that the HUD scene already holds: its header, the column of
        /// categories (travel, reinforce, learn spells, moonhunger, regenerate the special) and the
        /// panel that each shows. The travel list scrolls the character menu's map.
        /// </summary>
        private static void FillSavePointPanel(SavePointPanel panel)
        {
            Transform t = panel.transform;
            SceneKit.Set(panel, "_headerText", SceneKit.Text("Header", t, 0f, 400f, ""));

            // The five category buttons form a column at x = -400, from y = 100 down to -100 in
            // steps of 50. The moonhunger button's label reads "Moonrite".
            ButtonExpanded travel = SceneKit.Button("Travel", t, -400f, 100f, "Travel");
            ButtonExpanded reinforce = SceneKit.Button("Reinforce", t, -400f, 50f, "Reinforce");
            ButtonExpanded learn = SceneKit.Button("LearnSpells", t, -400f, 0f, "Learn spells");
            ButtonExpanded moonhunger = SceneKit.Button("Moonhunger", t, -400f, -50f, "Moonrite");
            ButtonExpanded special = SceneKit.Button("RegenerateSpecial", t, -400f, -100f, "Regenerate special");

            // Travel: the save points and groups the player has unlocked.
            GameObject travelPanel = SceneKit.Ui("TravelPanel", t, 0f, 0f);
            // Content is the parent the picker fills with its buttons; the scrollbar sits beside
            // it at x = 200.
            RectTransform content = (RectTransform)SceneKit.Ui("Content", travelPanel.transform, 0f, 0f).transform;
            Scrollbar scrollbar = SceneKit.Ui("Scrollbar", travelPanel.transform, 200f, 0f, typeof(Image), typeof(Scrollbar)).GetComponent<Scrollbar>();
            SavePointPickerController picker = travelPanel.AddComponent<SavePointPickerController>();
            SceneKit.Set(picker, "_scrollbar", scrollbar);
            SceneKit.Set(picker, "_contentParent", content);
            // There are two prefabs: one for a single save point and one for a group, such as the
            // Depths group from AddSavePointPlaces.
            SceneKit.Set(picker, "_buttonPrefab", PickerButtonPrefab<SavePointPickerButton>("SavePointPickerButton"));
            SceneKit.Set(picker, "_groupButtonPrefab", PickerButtonPrefab<SavePointGroupPickerButton>("SavePointGroupPickerButton"));
            SceneKit.Set(picker, "_mapController", Object.FindObjectOfType<MapController>(true));
            SceneKit.Set(picker, "_categoryButton", travel);

            // Reinforce: three bonuses bought by holding submit.
            GameObject reinforcePanel = SceneKit.Ui("ReinforcePanel", t, 0f, 0f);
            SavePointReinforcePanel reinforcement = reinforcePanel.AddComponent<SavePointReinforcePanel>();
            string[] bonuses = { "BP", "Ichor", "Gland" };
            // Each bonus name completes the field names. For i = 1, "Ichor" gives
            // _bonusButtonIchor, _activatedIchor and _costIchor on the row at y = 50. The rows sit
            // at y = 100, 50 and 0.
            for (int i = 0; i < bonuses.Length; i++)
            {
                ButtonExpanded bonus = HoldButton("Bonus" + bonuses[i], reinforcePanel.transform, 0f, 100f - i * 50f, bonuses[i]);
                GameObject activated = SceneKit.Ui("Activated" + bonuses[i], reinforcePanel.transform, 200f, 100f - i * 50f);
                activated.SetActive(false);
                SceneKit.Set(reinforcement, "_bonusButton" + bonuses[i], bonus);
                SceneKit.Set(reinforcement, "_activated" + bonuses[i], activated);
                SceneKit.Set(reinforcement, "_cost" + bonuses[i], SceneKit.Text("Cost" + bonuses[i], reinforcePanel.transform, 300f, 100f - i * 50f, ""));
                // Only the first bonus, BP, becomes the reinforce panel's default selectable.
                if (i == 0)
                {
                    SceneKit.Set(reinforcement, "_defaultSelectable", bonus);
                }
            }
            // Cost texts use white for the able state and red for the unable state.
            SceneKit.Set(reinforcement, "_costColorAble", Color.white);
            SceneKit.Set(reinforcement, "_costColorUnable", Color.red);

            // Learn spells: a button that opens the character menu's skill tree.
            GameObject learnPanel = SceneKit.Ui("LearnSpellsPanel", t, 0f, 0f);
            ButtonExpanded learnButton = SceneKit.Button("Open", learnPanel.transform, 0f, 0f, "Learn");
            SavePointLearnSpellsPanel learnSpells = learnPanel.AddComponent<SavePointLearnSpellsPanel>();
            SceneKit.Set(learnSpells, "_button", learnButton);

            // Moonhunger: the current state and a held button that turns it off for a gland.
            GameObject moonPanel = SceneKit.Ui("MoonhungerPanel", t, 0f, 0f);
            // The two toggles are stacked at y = 150 and 100 above the situation text, and the
            // held Alleviate button sits below them.
            Toggle on = SceneKit.Ui("MoonhungerOn", moonPanel.transform, 0f, 150f, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            Toggle off = SceneKit.Ui("MoonhungerOff", moonPanel.transform, 0f, 100f, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            ButtonExpanded alleviate = HoldButton("Alleviate", moonPanel.transform, 0f, 0f, "Alleviate");
            SavePointMoonhungerPanel moonhungerPanel = moonPanel.AddComponent<SavePointMoonhungerPanel>();
            SceneKit.Set(moonhungerPanel, "_toggleMhOn", on);
            SceneKit.Set(moonhungerPanel, "_toggleMhOff", off);
            SceneKit.Set(moonhungerPanel, "_textSituation", SceneKit.Text("Situation", moonPanel.transform, 0f, 50f, ""));
            SceneKit.Set(moonhungerPanel, "_textItems", SceneKit.Text("Items", moonPanel.transform, 0f, -50f, ""));
            SceneKit.Set(moonhungerPanel, "_button", alleviate);
            // This panel's default selectable is the Moonhunger category button created above, not
            // the Alleviate button.
            SceneKit.Set(moonhungerPanel, "_defaultSelectable", moonhunger);

            // Regenerate the special: a held button that spends three glands.
            GameObject specialPanel = SceneKit.Ui("RegenerateSpecialPanel", t, 0f, 0f);
            ButtonExpanded regenerate = HoldButton("Regenerate", specialPanel.transform, 0f, 0f, "Regenerate");
            SavePointRegenerateSpecialPanel regeneration = specialPanel.AddComponent<SavePointRegenerateSpecialPanel>();
            SceneKit.Set(regeneration, "_button", regenerate);
            SceneKit.Set(regeneration, "_currentGlandsText", SceneKit.Text("Glands", specialPanel.transform, 0f, -50f, ""));

            // The category controller pairs each category button with its panel. It also holds the
            // action button inside three of the panels: learn, alleviate and regenerate.
            GameObject categoriesGo = SceneKit.Ui("Categories", t, -400f, 0f);
            SavePointPanelCategoryController categories = categoriesGo.AddComponent<SavePointPanelCategoryController>();
            SceneKit.Set(categories, "_buttonReinforce", reinforce);
            SceneKit.Set(categories, "_buttonLearnSpells", learn);
            SceneKit.Set(categories, "_buttonTravel", travel);
            SceneKit.Set(categories, "_buttonMoonhunger", moonhunger);
            SceneKit.Set(categories, "_buttonRegenerateSpecial", special);
            SceneKit.Set(categories, "_panelReinforce", reinforcePanel);
            SceneKit.Set(categories, "_panelLearnSpells", learnPanel);
            SceneKit.Set(categories, "_panelTravel", travelPanel);
            SceneKit.Set(categories, "_panelMoonhunger", moonPanel);
            SceneKit.Set(categories, "_panelRegenerateSpecial", specialPanel);
            SceneKit.Set(categories, "_learnSpellsButton", learnButton);
            SceneKit.Set(categories, "_alleviateMoonhungerButton", alleviate);
            SceneKit.Set(categories, "_regenerateSpecialButton", regenerate);

            // The SavePointPanel gets the category controller and the component on each sub panel.
            SceneKit.Set(panel, "_categoryController", categories);
            SceneKit.Set(panel, "_reinforcePanel", reinforcement);
            SceneKit.Set(panel, "_learnSpellsPanel", learnSpells);
            SceneKit.Set(panel, "_savePointPicker", picker);
            SceneKit.Set(panel, "_moonhungerPanel", moonhungerPanel);
            SceneKit.Set(panel, "_regenerateSpecialPanel", regeneration);
            // All five sub panels are switched off only after their components and fields are in
            // place.
            foreach (GameObject sub in new[] { travelPanel, reinforcePanel, learnPanel, moonPanel, specialPanel })
            {
                sub.SetActive(false);
            }
        }

        /// <summary>
        /// The object is created inactive so ButtonExpanded's Awake waits until activation. When
        /// SetActive(true) runs in an active hierarchy, the component starts up with _useHold and
        /// the fill image already set.
        /// </summary>
        private static ButtonExpanded HoldButton(string name, Transform parent, float x, float y, string label)
        {
            GameObject go = SceneKit.Ui(name, parent, x, y, typeof(Image));
            go.SetActive(false);
            ButtonExpanded button = go.AddComponent<ButtonExpanded>();
            SceneKit.Set(button, "_useHold", true);
            SceneKit.Set(button, "_progressFillImage", SceneKit.Ui("Fill", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>());
            SceneKit.Text("Label", go.transform, 0f, 0f, label);
            go.SetActive(true);
            return button;
        }

        /// <summary>
        /// Creates a prefab object with a RectTransform and an Image, adds a ButtonExpanded, a
        /// label and the picker component T, and returns T as the handle the picker stores.
        /// </summary>
        private static T PickerButtonPrefab<T>(string name) where T : SavePointPickerButtonBase
        {
            GameObject prefab = Engine.CreatePrefab(name, typeof(RectTransform), typeof(Image));
            ButtonExpanded button = prefab.AddComponent<ButtonExpanded>();
            TextMeshProUGUI label = SceneKit.Text("Label", prefab.transform, 0f, 0f, "");
            T picker = prefab.AddComponent<T>();
            Engine.SetField(picker, "_button", button);
            Engine.SetField(picker, "_label", label);
            return picker;
        }

        /// <summary>
        /// These parts are shared by the reward panel and the generic popup: a header, a body, an
        /// OK button, a back hint and the trigger listen type.
        /// </summary>
        private static void PopupParts(GameObject go, GenericPopupWindow popup)
        {
            TextMeshProUGUI header = SceneKit.Text("Header", go.transform, 0f, 120f, "");
            TextMeshProUGUI body = SceneKit.Text("Body", go.transform, 0f, 60f, "");
            ButtonExpanded ok = SceneKit.Button("OK", go.transform, 0f, -100f, "OK");
            // With Navigation.Mode.None, directional input cannot move the selection off the OK
            // button.
            ok.navigation = new Navigation { mode = Navigation.Mode.None };
            SceneKit.Set(popup, "_headerText", header);
            SceneKit.Set(popup, "_bodyText", body);
            SceneKit.Set(popup, "_okButton", ok);
            // The hint's text uses a TextMesh Pro sprite tag to show the uiCancel sprite before
            // "Back".
            SceneKit.Set(popup, "_backHint", SceneKit.Hint("HintBack", go.transform, -200f, -150f, "<sprite name=uiCancel> Back"));
            SceneKit.Set(popup, "_triggerListenType", GenericPopupWindow.EPlayerTriggerListenType.OnAction);
        }

        /// <summary>
        /// The NewItemPanel is passed where a GenericPopupWindow is taken. It gets the same shared
        /// parts plus its item icon and item name.
        /// </summary>
        private static void FillNewItemPanel(NewItemPanel panel)
        {
            GameObject go = panel.gameObject;
            PopupParts(go, panel);
            SceneKit.Set(panel, "_itemIcon", SceneKit.Ui("Icon", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>());
            SceneKit.Set(panel, "_itemName", SceneKit.Text("ItemName", go.transform, 0f, -40f, ""));
        }

        /// <summary>
        /// The object is switched off before the component is added, so the popup's Awake waits.
        /// The popup stays inactive when returned, and GetComponent returns the component just
        /// added.
        /// </summary>
        private static GenericPopupWindow BuildGenericPopup(Transform root)
        {
            GameObject go = SceneKit.Ui("GenericPopupWindow", root, 0f, 0f, typeof(Image));
            go.SetActive(false);
            PopupParts(go, go.AddComponent<GenericPopupWindow>());
            return go.GetComponent<GenericPopupWindow>();
        }

        /// <summary>
        /// The shop window: the vendor's name, a column of item slots that buy on a submit,
        /// the item's details and its price.
        /// </summary>
        private static ShopController BuildShop(Transform root)
        {
            // The shop object is switched off first, so the ShopController added later starts up
            // only when it is activated, with its fields already set.
            GameObject go = SceneKit.Ui("Shop", root, 0f, 0f);
            go.SetActive(false);
            // Four slots are built. Slot index i sits at y = 200 - i * 60, so the slots are at
            // 200, 140, 80 and 20.
            ButtonItemPickableShop[] slots = new ButtonItemPickableShop[4];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = ShopSlot(go.transform, i);
            }
            // The detail view sits to the right at x = 300. Its equipped flag starts hidden.
            GameObject details = SceneKit.Ui("ItemDetails", go.transform, 300f, 0f);
            InventoryItemDetailView detailView = details.AddComponent<InventoryItemDetailView>();
            SceneKit.Set(detailView, "_itemName", SceneKit.Text("Name", details.transform, 0f, 0f, ""));
            SceneKit.Set(detailView, "_itemDescription", SceneKit.Text("Description", details.transform, 0f, -30f, ""));
            GameObject equipped = SceneKit.Ui("Equipped", details.transform, 0f, -60f);
            equipped.SetActive(false);
            SceneKit.Set(detailView, "_equippedFlag", equipped);

            ShopController shop = go.AddComponent<ShopController>();
            SceneKit.Set(shop, "_vendorNameText", SceneKit.Text("VendorName", go.transform, 0f, 300f, ""));
            SceneKit.Set(shop, "_slots", slots);
            SceneKit.Set(shop, "_itemDetail", detailView);
            SceneKit.Set(shop, "_priceText", SceneKit.Text("Price", go.transform, 300f, -100f, ""));
            return shop;
        }

        private static ButtonItemPickableShop ShopSlot(Transform parent, int index)
        {
            GameObject go = SceneKit.Ui("Slot" + index, parent, 0f, 200f - index * 60f, typeof(Image));
            ButtonExpanded button = go.AddComponent<ButtonExpanded>();
            Image icon = SceneKit.Ui("Icon", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            GameObject border = SceneKit.Ui("Border", go.transform, 0f, 0f, typeof(Image));
            // The amount text sits on a small background offset by (20, -20) from the slot's
            // centre.
            GameObject amountBackground = SceneKit.Ui("AmountBackground", go.transform, 20f, -20f, typeof(Image));
            TextMeshProUGUI amount = SceneKit.Text("Amount", amountBackground.transform, 0f, 0f, "");
            ButtonItemPickableShop slot = go.AddComponent<ButtonItemPickableShop>();
            SceneKit.Set(slot, "_itemIconImage", icon);
            SceneKit.Set(slot, "_borderImage", border.GetComponent<Image>());
            SceneKit.Set(slot, "_buttonComponent", button);
            SceneKit.Set(slot, "_amountTextBackground", amountBackground);
            SceneKit.Set(slot, "_amountText", amount);
            // Selected and picked use separate placeholder border sprites.
            SceneKit.Set(slot, "_borderSpriteSelected", SceneKit.Placeholder("border_selected"));
            SceneKit.Set(slot, "_borderSpritePicked", SceneKit.Placeholder("border_picked"));
            return slot;
        }
    }
}
