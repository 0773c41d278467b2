/*
 * Builds the asset database entries, root-scene service objects, and HUD-scene panels behind the
 * HUD, character menu, map and achievements. AddAssets fills the database, and BuildRoot and
 * BuildRootMenuInput add objects to the root scene. BuildScreenUI builds each HUD panel, stores it
 * in a field of the given ScreenUIController, then fills the CharacterMenu child that the HUD root
 * already holds. Each builder creates its objects first and then writes the serialized fields that
 * link them. BuildScreenUI reads AssetDatabaseSO.Instance and PlayerInventory, so both must be
 * usable when it runs.
 */
using System.Collections.Generic;
using MoonscarsUI;
using MoonscarsUI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the HUD, the character menu, the map, level streaming and the achievements need from
    /// the scenes and the asset database: the menus' input, the streamer and the achievement
    /// services in the root scene; the HUD panels (fades, letterbox, equipped items, currency,
    /// boss bars, system messages, announcements) and the pausing character menu with its four
    /// tabs in the HUD scene; the system message texts, the units' health bar prefabs and the
    /// achievement list in the asset database.
    /// </summary>
    public static class HudContent
    {
        /// <summary>How long the alternate input is held on the map to go back to the last save point.</summary>
        public const float DisasterRecoveryHold = 5f;

        /// <summary>The map's areas, by index; each is revealed by its unlocker in the level.</summary>
        public const int MapAreaCount = 3;

        // ---- asset database ----

        public static void AddAssets(AssetDatabaseSO database)
        {
            // Every field here is assigned unconditionally, replacing whatever an earlier content
            // class set. GameAssets.Create calls this after CombatContent.AddAssets, so the
            // achievement list built here is the one kept.
            database.SystemMessages = CreateSystemMessages();
            database.AchievementSettings = CreateAchievements();
            // Two prefabs from one builder that differ only in the colour of their Health child:
            // red for enemies, green for friendly units.
            database.UnitHealthbar = CreateUnitHealthbarPrefab("UnitHealthbar", Color.red);
            database.UnitHealthbarFriendly = CreateUnitHealthbarPrefab("UnitHealthbarFriendly", Color.green);
        }

        private static SystemMessagesSO CreateSystemMessages()
        {
            SystemMessagesSO messages = ScriptableObject.CreateInstance<SystemMessagesSO>();
            messages.name = "SystemMessages";
            // One template per message kind. Texts containing {0} have a slot for a value, such as
            // an amount in "+{0} bone powder" or an item name in "{0} added". The other texts are
            // fixed.
            Engine.SetField(messages, "_list", new[]
            {
                Message(SystemMessagesSO.EMessageTemplate.BPAdded, "+{0} bone powder"),
                Message(SystemMessagesSO.EMessageTemplate.GlandsAdded, "+{0} glands"),
                Message(SystemMessagesSO.EMessageTemplate.ItemAdded, "{0} added"),
                Message(SystemMessagesSO.EMessageTemplate.ItemRemoved, "{0} removed"),
                Message(SystemMessagesSO.EMessageTemplate.MapPlayerMaxLimit, "No more markers can be placed"),
                Message(SystemMessagesSO.EMessageTemplate.NoGraveInProximity, "No grave nearby"),
                Message(SystemMessagesSO.EMessageTemplate.NoEnemyInProximity, "No enemy nearby"),
                Message(SystemMessagesSO.EMessageTemplate.GameSaved, "Game saved"),
                Message(SystemMessagesSO.EMessageTemplate.SpellLearned, "Spell learned: {0}"),
                Message(SystemMessagesSO.EMessageTemplate.MoonhungerOn, "Moonhunger on"),
                Message(SystemMessagesSO.EMessageTemplate.MoonhungerOff, "Moonhunger off"),
                Message(SystemMessagesSO.EMessageTemplate.MapAreaDiscovered, "Map area discovered"),
                Message(SystemMessagesSO.EMessageTemplate.SpellFindDarkMirror, "Find the dark mirror"),
            });
            // The two currency messages take their icons from these sprites, one for bone powder
            // and one for glands.
            Engine.SetField(messages, "_iconBP", SceneKit.Placeholder("icon_bonepowder"));
            Engine.SetField(messages, "_iconGland", SceneKit.Placeholder("icon_gland"));
            return messages;
        }

        private static SystemMessagesSO.MsgPair Message(SystemMessagesSO.EMessageTemplate template, string text)
        {
            return new SystemMessagesSO.MsgPair { Template = template, Text = text };
        }

        /// <summary>
        /// A few of the platform achievements, each with its GOG ids: parries, stuns, deaths and
        /// the one for all of them.
        /// </summary>
        private static AchievementSettingsSO CreateAchievements()
        {
            AchievementSettingsSO settings = ScriptableObject.CreateInstance<AchievementSettingsSO>();
            settings.name = "AchievementSettings";
            // Four achievements. The number passed is written to _maxValue: 10 for Parry, 20 for
            // Stun, and 1 for both Death and All.
            Engine.SetField(settings, "_achievements", new List<AchievementBase>
            {
                Achievement<AchievementParry>("Parry", 10),
                Achievement<AchievementEnemiesStunned>("Stun", 20),
                Achievement<AchievementPlayerDeaths>("Death", 1),
                Achievement<AchievementAllAchievements>("All", 1),
            });
            return settings;
        }

        private static AchievementBase Achievement<T>(string id, int maxValue) where T : AchievementBase
        {
            // The ids come from the id upper-cased with the invariant culture, so they do not
            // depend on the machine's language. "Parry" with max 10 gives "Achievement_Parry",
            // "ACH_PARRY" and stat id "STAT_PARRY". "Death" with max 1 gives "ACH_DEATH" and an
            // empty stat id, because only a max above 1 gets a stat.
            T achievement = ScriptableObject.CreateInstance<T>();
            achievement.name = "Achievement_" + id;
            Engine.SetField(achievement, "_maxValue", maxValue);
            Engine.SetField(achievement, "_idGog", "ACH_" + id.ToUpperInvariant());
            Engine.SetField(achievement, "_statIdGog", maxValue > 1 ? "STAT_" + id.ToUpperInvariant() : "");
            return achievement;
        }

        // ---- root scene ----

        /// <summary>
        /// The root scene's services: the chunk streamer, the GOG service holder and the
        /// achievements manager (in that order, so the manager finds the service awake).
        /// </summary>
        public static void BuildRoot(Scene scene)
        {
            // Each component is passed to the GameObject constructor, so it is added the moment
            // its object exists, in the order of these three lines.
            new GameObject("SceneStreamer", typeof(SceneStreamerController));
            new GameObject("GogGalaxyManager", typeof(GogGalaxyManager));
            new GameObject("AchievementsManager", typeof(AchievementsManager));
        }

        /// <summary>
        /// The menus' input, woken before the player's controls: a key that both bind (the
        /// inventory key) reaches an open menu before the player's action can open one again.
        /// </summary>
        public static void BuildRootMenuInput()
        {
            // Made unconditionally. BuildScreenUI looks for an existing PlayerInputNewUI before
            // adding its own, so when this one exists the HUD scene does not add a second.
            new GameObject("UIInput", typeof(PlayerInputNewUI));
        }

        // ---- HUD scene ----

        public static void BuildScreenUI(ScreenUIController controller, Transform root)
        {
            // FindObjectOfType searches all loaded scenes but returns only active objects. An
            // inactive PlayerInputNewUI elsewhere would therefore not stop another one being made
            // here.
            if (Object.FindObjectOfType<PlayerInputNewUI>() == null)
            {
                new GameObject("UIInput", typeof(PlayerInputNewUI));
            }

            // Each builder returns the component type that the controller's field expects. The
            // panels are created under root in this order, so later ones become later siblings.
            SceneKit.Set(controller, "_hudController", BuildItemsHud(root));
            SceneKit.Set(controller, "_blackScreenController", BuildBlackScreen(root));
            SceneKit.Set(controller, "_letterBoxController", BuildLetterBox(root));
            // The two boss bars are given y values of 300 and 260, which BuildBossHealthbar
            // negates. The first bar sits at -300 and the second 40 units higher at -260.
            SceneKit.Set(controller, "_bossHealthbarView", BuildBossHealthbar("BossHealthbar", root, 300f));
            SceneKit.Set(controller, "_bossHealthbar2View", BuildBossHealthbar("BossHealthbar2", root, 260f));
            SceneKit.Set(controller, "_systemMessages", BuildSystemMessages(root));
            SceneKit.Set(controller, "_announcementsController", BuildAnnouncements(root));
            // The character menu is not created here. root must already have a direct child named
            // "CharacterMenu" with a CharacterMenuController; otherwise Find returns null and the
            // GetComponent call throws.
            BuildCharacterMenu(root.Find("CharacterMenu").GetComponent<CharacterMenuController>());
        }

        /// <summary>
        /// The in-game HUD: the health bar with its fill and the mana bar with a fill a mana block,
        /// the currency counters, the three spell slots and the clone's weapon, over the bravery bar
        /// that the HUD scene already holds.
        /// </summary>
        private static ItemsHUDController BuildItemsHud(Transform root)
        {
            // The HUD root carries a CanvasGroup, and every panel below is its child.
            GameObject hud = SceneKit.Ui("HUD", root, 0f, 0f, typeof(CanvasGroup));

            GameObject status = SceneKit.Ui("PlayerStatus", hud.transform, -600f, 400f);
            GameObject healthBar = SceneKit.Ui("HealthBar", status.transform, 0f, 0f, typeof(Image));
            Image healthFill = SceneKit.Ui("Fill", healthBar.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            GameObject manaBar = SceneKit.Ui("ManaBar", status.transform, 0f, -30f, typeof(Image));
            // One fill per mana block, counted from the database's cloning settings when this
            // runs. With a maximum of 3, the fills sit at x 0, 30 and 60 along the mana bar. A
            // maximum of 0 gives an empty array.
            Image[] manaFills = new Image[AssetDatabaseSO.Instance.CloningSystemSettings.ManaBlocksAvailableMax];
            for (int i = 0; i < manaFills.Length; i++)
            {
                manaFills[i] = SceneKit.Ui("Fill" + i, manaBar.transform, i * 30f, 0f, typeof(Image)).GetComponent<Image>();
            }
            GameObject manaHighlight = SceneKit.Ui("ManaHighlight", manaBar.transform, 0f, 0f, typeof(Image));
            PlayerStatus playerStatus = status.AddComponent<PlayerStatus>();
            SceneKit.Set(playerStatus, "_healthBar", healthBar.transform);
            SceneKit.Set(playerStatus, "_manaBar", manaBar.transform);
            SceneKit.Set(playerStatus, "_manaHighlight", manaHighlight);
            SceneKit.Set(playerStatus, "_healthFill", healthFill);
            SceneKit.Set(playerStatus, "_manaFills", manaFills);

            GameObject currency = SceneKit.Ui("Currency", hud.transform, -600f, 340f);
            GameObject bonePowder = SceneKit.Ui("BonePowder", currency.transform, 0f, 0f);
            // Each currency row has its amount text 40 to the right, starting at "0", and an arrow
            // image 40 to the left. The glands row object is also stored as _glandsParent.
            TextMeshProUGUI bonePowderText = SceneKit.Text("Amount", bonePowder.transform, 40f, 0f, "0");
            GameObject bonePowderArrow = SceneKit.Ui("Arrow", bonePowder.transform, -40f, 0f, typeof(Image));
            GameObject glands = SceneKit.Ui("Glands", currency.transform, 0f, -30f);
            TextMeshProUGUI glandsText = SceneKit.Text("Amount", glands.transform, 40f, 0f, "0");
            GameObject glandsArrow = SceneKit.Ui("Arrow", glands.transform, -40f, 0f, typeof(Image));
            CurrencyView currencyView = currency.AddComponent<CurrencyView>();
            SceneKit.Set(currencyView, "_bonePowderText", bonePowderText);
            SceneKit.Set(currencyView, "_bonePowderArrow", bonePowderArrow);
            SceneKit.Set(currencyView, "_glandsText", glandsText);
            SceneKit.Set(currencyView, "_glandsArrow", glandsArrow);
            SceneKit.Set(currencyView, "_glandsParent", glands);

            GameObject spells = SceneKit.Ui("Spells", hud.transform, 500f, -400f);
            // Three spell slots at x 0, 60 and 120. Each icon gets its own new Material from the
            // "UI/Default" shader, so changing one slot's material leaves the other slots
            // unchanged. The not-ready indicator starts hidden; the ready and darkness objects
            // start shown.
            ItemHUDActive[] slots = new ItemHUDActive[3];
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject slot = SceneKit.Ui("Spell" + i, spells.transform, i * 60f, 0f);
                Image icon = SceneKit.Ui("Icon", slot.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
                icon.material = new Material(Shader.Find("UI/Default")) { name = "SpellIcon" };
                Image cooldown = SceneKit.Ui("Cooldown", slot.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
                GameObject ready = SceneKit.Ui("Ready", slot.transform, 0f, 0f);
                GameObject darkness = SceneKit.Ui("Darkness", slot.transform, 0f, 0f);
                GameObject notReady = SceneKit.Ui("NotReady", slot.transform, 0f, 0f);
                notReady.SetActive(false);
                slots[i] = slot.AddComponent<ItemHUDActive>();
                SceneKit.Set(slots[i], "_icon", icon);
                SceneKit.Set(slots[i], "_timeCooldownImage", cooldown);
                SceneKit.Set(slots[i], "_readyAnimation", ready);
                SceneKit.Set(slots[i], "_darkness", darkness);
                SceneKit.Set(slots[i], "_notReadyIndicator", notReady);
            }

            GameObject weapon = SceneKit.Ui("Weapon", hud.transform, 400f, -400f, typeof(Image));
            ItemHUDWeapon weaponHud = weapon.AddComponent<ItemHUDWeapon>();
            SceneKit.Set(weaponHud, "_image", weapon.GetComponent<Image>());

            ItemsHUDController items = hud.AddComponent<ItemsHUDController>();
            SceneKit.Set(items, "_playerStatus", playerStatus);
            SceneKit.Set(items, "_equippedSpells", slots);
            SceneKit.Set(items, "_equippedWeapon", weaponHud);
            // BraveryStatus is not built here either. root must already have a direct child of
            // that name carrying a BraveryStatus component, or this line throws.
            SceneKit.Set(items, "_braveryStatus", root.Find("BraveryStatus").GetComponent<BraveryStatus>());
            SceneKit.Set(items, "_spellsContainer", spells);
            return items;
        }

        private static BlackScreenController BuildBlackScreen(Transform root)
        {
            // A black image with two materials, built from the "UI/Default" and "UI/Additive"
            // shaders, one for each of the controller's default and additive fields.
            GameObject go = SceneKit.Ui("BlackScreen", root, 0f, 0f, typeof(Image));
            Image image = go.GetComponent<Image>();
            image.color = Color.black;
            BlackScreenController blackScreen = go.AddComponent<BlackScreenController>();
            SceneKit.Set(blackScreen, "_image", image);
            SceneKit.Set(blackScreen, "_materialDefault", new Material(Shader.Find("UI/Default")) { name = "BlackScreen" });
            SceneKit.Set(blackScreen, "_materialAdditive", new Material(Shader.Find("UI/Additive")) { name = "BlackScreenAdditive" });
            return blackScreen;
        }

        /// <summary>
        /// The cinematic bars, 80 units high, resting off screen.
        /// </summary>
        private static LetterBoxController BuildLetterBox(Transform root)
        {
            GameObject go = SceneKit.Ui("LetterBox", root, 0f, 0f);
            // Both bars are 1920 by 80, placed 80 above and 80 below the LetterBox object, and the
            // controller keeps their RectTransforms.
            RectTransform top = (RectTransform)SceneKit.Ui("Top", go.transform, 0f, 80f, typeof(Image)).transform;
            RectTransform bottom = (RectTransform)SceneKit.Ui("Bottom", go.transform, 0f, -80f, typeof(Image)).transform;
            top.sizeDelta = new Vector2(1920f, 80f);
            bottom.sizeDelta = new Vector2(1920f, 80f);
            LetterBoxController letterBox = go.AddComponent<LetterBoxController>();
            SceneKit.Set(letterBox, "_topPart", top);
            SceneKit.Set(letterBox, "_bottomPart", bottom);
            return letterBox;
        }

        /// <summary>
        /// A boss bar: the unit's name over its health bar, hidden until a fight shows it.
        /// </summary>
        private static BossHealthbarController BuildBossHealthbar(string name, Transform root, float y)
        {
            // The y argument is negated, so the bar sits below the root's origin. The name label
            // is 30 above the bar and starts empty.
            GameObject go = SceneKit.Ui(name, root, 0f, -y);
            TextMeshProUGUI label = SceneKit.Text("Name", go.transform, 0f, 30f, "");
            GameObject bar = SceneKit.Ui("Healthbar", go.transform, 0f, 0f);
            UnitHealthbar healthbar = FillHealthbar(bar, true);
            BossHealthbarController controller = go.AddComponent<BossHealthbarController>();
            SceneKit.Set(controller, "_healthBar", healthbar);
            SceneKit.Set(controller, "_unitNameText", label);
            // The object is deactivated only after its components and fields are in place.
            go.SetActive(false);
            return controller;
        }

        /// <summary>
        /// A health bar's parts: the background sized to the unit, the bar that trails behind, the
        /// buff and crit layers and the health fill. A boss bar fades in when shown; a unit's bar
        /// stays invisible until the unit first takes damage.
        /// </summary>
        private static UnitHealthbar FillHealthbar(GameObject bar, bool fadeInOnEnable)
        {
            // The children are added in this order, so Background is the first sibling and Health
            // the last. In Unity UI a later sibling draws over an earlier one, which puts the
            // health fill over the crit, buff and delayed layers.
            CanvasGroup group = bar.AddComponent<CanvasGroup>();
            RectTransform background = (RectTransform)SceneKit.Ui("Background", bar.transform, 0f, 0f, typeof(Image)).transform;
            Image delayed = SceneKit.Ui("Delayed", bar.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            Image buff = SceneKit.Ui("Buff", bar.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            Image crit = SceneKit.Ui("Crit", bar.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            Image health = SceneKit.Ui("Health", bar.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            UnitHealthbar healthbar = bar.AddComponent<UnitHealthbar>();
            // The fade lasts 0.25, and fadeInOnEnable is as passed: true for boss bars, false for
            // the unit prefabs. The delayed bar is dark red (0.6, 0, 0) and the crit bar white.
            // The health fill's colour is left to the caller.
            Engine.SetField(healthbar, "_canvasGroup", group);
            Engine.SetField(healthbar, "_fadeDuration", 0.25f);
            Engine.SetField(healthbar, "_fadeInOnEnable", fadeInOnEnable);
            Engine.SetField(healthbar, "_backgroundRT", background);
            Engine.SetField(healthbar, "_delayedBar", delayed);
            Engine.SetField(healthbar, "_buffBar", buff);
            Engine.SetField(healthbar, "_critBar", crit);
            Engine.SetField(healthbar, "_healthBar", health);
            Engine.SetField(healthbar, "_critBarColor", Color.white);
            Engine.SetField(healthbar, "_delayedBarColor", new Color(0.6f, 0f, 0f, 1f));
            return healthbar;
        }

        /// <summary>The bar over an enemy's (or, in green, a friend's) head.</summary>
        private static UnitHealthbar CreateUnitHealthbarPrefab(string name, Color color)
        {
            // The prefab starts with a RectTransform, so its root can be given a size of 1.2 by
            // 0.15 before the bar parts are added.
            GameObject prefab = Engine.CreatePrefab(name, typeof(RectTransform));
            ((RectTransform)prefab.transform).sizeDelta = new Vector2(1.2f, 0.15f);
            UnitHealthbar healthbar = FillHealthbar(prefab, false);
            // The colour goes on the child that FillHealthbar names "Health". If that child is
            // renamed there, Find returns null and this line throws.
            prefab.transform.Find("Health").GetComponent<Image>().color = color;
            return healthbar;
        }

        private static SystemMessageController BuildSystemMessages(Transform root)
        {
            // The background image is switched off at start. The controller receives it along with
            // the list transform and an entry prefab.
            GameObject go = SceneKit.Ui("SystemMessages", root, 600f, 300f, typeof(Image));
            Image background = go.GetComponent<Image>();
            background.enabled = false;
            RectTransform list = (RectTransform)SceneKit.Ui("List", go.transform, 0f, 0f).transform;
            SystemMessageController messages = go.AddComponent<SystemMessageController>();
            SceneKit.Set(messages, "_entryPrefab", CreateSystemMessagePrefab());
            SceneKit.Set(messages, "_listParent", list);
            SceneKit.Set(messages, "_background", background);
            return messages;
        }

        private static SystemMessageElement CreateSystemMessagePrefab()
        {
            // In each message entry, the text sits 30 to the right of the icon, which is at the
            // origin.
            GameObject prefab = Engine.CreatePrefab("SystemMessageElement", typeof(RectTransform));
            TextMeshProUGUI text = SceneKit.Text("Text", prefab.transform, 30f, 0f, "");
            Image icon = SceneKit.Ui("Icon", prefab.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            SystemMessageElement element = prefab.AddComponent<SystemMessageElement>();
            Engine.SetField(element, "_text", text);
            Engine.SetField(element, "_icon", icon);
            return element;
        }

        /// <summary>
        /// The announcements: a text that fades in and out over two seconds, one per kind, each
        /// naming its localization term.
        /// </summary>
        private static AnnouncementsController BuildAnnouncements(Transform root)
        {
            // The text sits on a CanvasGroup child 200 above the controller's object, and that
            // child starts inactive.
            GameObject go = SceneKit.Ui("Announcements", root, 0f, 0f);
            GameObject group = SceneKit.Ui("Group", go.transform, 0f, 200f, typeof(CanvasGroup));
            TextMeshProUGUI text = SceneKit.Text("Text", group.transform, 0f, 0f, "");
            group.SetActive(false);

            List<AnnouncementsController.AnnouncementInfo> infos = new List<AnnouncementsController.AnnouncementInfo>();
            // One AnnouncementInfo per enum value, in declaration order, each with a delay of 0
            // and the text that AnnouncementText picks. A value added to the enum therefore gets
            // an entry without any change here.
            foreach (AnnouncementsController.EAnnouncementType type in System.Enum.GetValues(typeof(AnnouncementsController.EAnnouncementType)))
            {
                infos.Add(new AnnouncementsController.AnnouncementInfo { Type = type, Text = AnnouncementText(type), Delay = 0f });
            }

            AnnouncementsController announcements = go.AddComponent<AnnouncementsController>();
            SceneKit.Set(announcements, "_infoList", infos.ToArray());
            // The alpha curve rises from 0 to 1 over the first 0.2 of its time, holds at 1 until
            // 0.8, and falls back to 0 at 1. _duration is 2.
            SceneKit.Set(announcements, "_alphaAnim", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0f)));
            SceneKit.Set(announcements, "_duration", 2f);
            SceneKit.Set(announcements, "_canvasGroup", group.GetComponent<CanvasGroup>());
            SceneKit.Set(announcements, "_text", text);
            return announcements;
        }

        private static string AnnouncementText(AnnouncementsController.EAnnouncementType type)
        {
            // The three upgrades map to localization terms under "UI/Announcements/".
            // MapAreaDiscovered gets "{0}" alone, so its whole text is the value put in that slot.
            // Any other type falls back to its enum member's name.
            switch (type)
            {
                case AnnouncementsController.EAnnouncementType.UpgradeDamage:
                    return "UI/Announcements/UpgradeDamage";
                case AnnouncementsController.EAnnouncementType.UpgradeHealth:
                    return "UI/Announcements/UpgradeHealth";
                case AnnouncementsController.EAnnouncementType.UpgradeMana:
                    return "UI/Announcements/UpgradeMana";
                case AnnouncementsController.EAnnouncementType.MapAreaDiscovered:
                    return "{0}";
                default:
                    return type.ToString();
            }
        }

        // ---- character menu ----

        /// <summary>
        /// The pause and character menu that the HUD scene already holds, filled with its four
        /// tabs (inventory, skill tree, map, menu), their toggles and the category key prompts.
        /// The menu pauses the game while open.
        /// </summary>
        private static void BuildCharacterMenu(CharacterMenuController menu)
        {
            Transform parent = menu.transform;
            // The menu already exists; everything below is built as children of its transform, and
            // only its fields are set here.
            SceneKit.Set(menu, "_pauseGame", true);

            // The four tab views are created in this order as children of the menu object.
            SceneKit.Set(menu, "_inventoryController", BuildInventory(parent));
            SceneKit.Set(menu, "_skillTreeController", BuildSkillTree(parent, menu));
            SceneKit.Set(menu, "_mapController", BuildMap(parent));
            SceneKit.Set(menu, "_optionsMenuController", BuildMenuTab(parent));

            // Both category key prompts show the inventory key, at x -400 and 400 on the 420 row.
            // The four tab toggles sit between them at x -300, -100, 100 and 300, spaced 200
            // apart.
            SceneKit.Set(menu, "_categoryLeftKeyImage", KeyImage("CategoryLeft", parent, -400f, KeysUISO.EKey.inventory));
            SceneKit.Set(menu, "_categoryRightKeyImage", KeyImage("CategoryRight", parent, 400f, KeysUISO.EKey.inventory));
            SceneKit.Set(menu, "_inventoryToggle", Toggle("InventoryTab", parent, -300f, 420f));
            SceneKit.Set(menu, "_skillTreeToggle", Toggle("SkillTreeTab", parent, -100f, 420f));
            SceneKit.Set(menu, "_mapToggle", Toggle("MapTab", parent, 100f, 420f));
            SceneKit.Set(menu, "_menuToggle", Toggle("MenuTab", parent, 300f, 420f));
        }

        /// <summary>
        /// The menu tab: the options page of the main menu, here as a tab of the pause menu and
        /// with its button back to the main menu.
        /// </summary>
        private static UIView BuildMenuTab(Transform parent)
        {
            // Builds the main menu's options page under parent, then removes its OptionsView
            // component with DestroyImmediate. Unlike Destroy, which waits until the end of the
            // frame, this takes effect at once, so the object no longer carries OptionsView when
            // UIView is added. Passing false keeps the call from destroying assets.
            OptionsView options = new MainMenuScene().BuildOptions(parent);
            GameObject go = options.gameObject;
            go.name = "Menu";
            Object.DestroyImmediate(options, false);
            UIView view = go.AddComponent<UIView>();
            // Expects the options page to have a child named "MasterVolume" with a Selectable
            // under it, found even if inactive. If that child is missing, Find returns null and
            // this line throws. The page must also carry an OptionsPanelController for the flag on
            // the next line.
            SceneKit.Set(view, "_selectOnEnable", go.transform.Find("MasterVolume").GetComponentInChildren<Selectable>(true));
            SceneKit.Set(go.GetComponent<OptionsPanelController>(), "_showButtonMainMenu", true);
            return view;
        }

        private static KeyImagePlatformSpecific KeyImage(string name, Transform parent, float x, KeysUISO.EKey key)
        {
            // Every key image sits on the y 420 row, and the same key is given for both the normal
            // and the highlight field.
            GameObject go = SceneKit.Ui(name, parent, x, 420f, typeof(Image));
            KeyImagePlatformSpecific image = go.AddComponent<KeyImagePlatformSpecific>();
            SceneKit.Set(image, "_image", go.GetComponent<Image>());
            SceneKit.Set(image, "_key", key);
            SceneKit.Set(image, "_keyHighlight", key);
            return image;
        }

        private static Toggle Toggle(string name, Transform parent, float x, float y)
        {
            // The object gets an Image and a Toggle, and only the Toggle is returned.
            return SceneKit.Ui(name, parent, x, y, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        }

        /// <summary>
        /// The inventory tab in its plainest form: the item grid with its button prefab, three
        /// spell slots, the clone's weapon slot, the amulet slots, the item details and the three
        /// category toggles.
        /// </summary>
        private static InventoryController BuildInventory(Transform parent)
        {
            GameObject go = SceneKit.Ui("Inventory", parent, 0f, 0f);

            // The grid content uses 50 by 50 cells, six per row, so 13 items fill three rows (6, 6
            // and 1). A scrollbar sits 200 to the right of the grid.
            GameObject grid = SceneKit.Ui("Grid", go.transform, 0f, 0f, typeof(ButtonItemPickableGroup));
            RectTransform content = (RectTransform)SceneKit.Ui("Content", grid.transform, 0f, 0f).transform;
            GridLayoutGroup cells = content.gameObject.AddComponent<GridLayoutGroup>();
            cells.cellSize = new Vector2(50f, 50f);
            cells.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            cells.constraintCount = 6;
            Scrollbar scrollbar = SceneKit.Ui("Scrollbar", grid.transform, 200f, 0f, typeof(Image), typeof(Scrollbar)).GetComponent<Scrollbar>();
            InventoryGridController gridController = grid.AddComponent<InventoryGridController>();
            SceneKit.Set(gridController, "_buttonGroup", grid.GetComponent<ButtonItemPickableGroup>());
            SceneKit.Set(gridController, "_contentParent", content);
            SceneKit.Set(gridController, "_buttonItemPrefab", CreateItemButtonPrefab());
            SceneKit.Set(gridController, "_scrollBar", scrollbar);

            // Three spell slot buttons, stacked at y 0, -60 and -120 by ItemButtons, share one
            // ButtonItemPickableGroup. Their highlight starts hidden.
            GameObject spells = SceneKit.Ui("SpellSlots", go.transform, -400f, 0f, typeof(ButtonItemPickableGroup));
            InventorySpellSlotsController spellSlots = spells.AddComponent<InventorySpellSlotsController>();
            SceneKit.Set(spellSlots, "_buttonGroup", spells.GetComponent<ButtonItemPickableGroup>());
            SceneKit.Set(spellSlots, "_spellButtons", ItemButtons("Spell", spells.transform, 3));
            SceneKit.Set(spellSlots, "_highlight", Inactive("Highlight", spells.transform));

            GameObject weapon = SceneKit.Ui("WeaponSlot", go.transform, -400f, 200f, typeof(ButtonItemPickableGroup));
            InventoryWeaponSlotController weaponSlot = weapon.AddComponent<InventoryWeaponSlotController>();
            SceneKit.Set(weaponSlot, "_buttonGroup", weapon.GetComponent<ButtonItemPickableGroup>());
            // ItemButtons with a count of 1 returns a one-element array; its only button becomes
            // the weapon slot.
            SceneKit.Set(weaponSlot, "_weaponSlot", ItemButtons("Weapon", weapon.transform, 1)[0]);

            GameObject amulets = SceneKit.Ui("AmuletSlots", go.transform, 400f, 0f, typeof(ButtonItemPickableGroup), typeof(HorizontalLayoutGroup));
            InventoryAmuletSlotsController amuletSlots = amulets.AddComponent<InventoryAmuletSlotsController>();
            SceneKit.Set(amuletSlots, "_buttonGroup", amulets.GetComponent<ButtonItemPickableGroup>());
            // The number of amulet buttons follows PlayerInventory.AmuletsEquipped.Length, read
            // when this runs. The row's HorizontalLayoutGroup sets its children's positions
            // itself, so the y offsets that ItemButtons gives them do not hold here.
            SceneKit.Set(amuletSlots, "_amuletButtons", ItemButtons("Amulet", amulets.transform, PlayerInventory.AmuletsEquipped.Length));
            // The highlight stands beside the row, at its position, so the row does not lay it out as a cell.
            GameObject amuletHighlight = SceneKit.Ui("AmuletHighlight", go.transform, 400f, 0f);
            amuletHighlight.SetActive(false);
            SceneKit.Set(amuletSlots, "_highlight", amuletHighlight);

            GameObject details = SceneKit.Ui("ItemDetails", go.transform, 0f, -300f);
            InventoryItemDetailView detailView = details.AddComponent<InventoryItemDetailView>();
            // The name text sits at the origin and the description 30 below it; the equipped flag
            // starts hidden.
            SceneKit.Set(detailView, "_itemName", SceneKit.Text("Name", details.transform, 0f, 0f, ""));
            SceneKit.Set(detailView, "_itemDescription", SceneKit.Text("Description", details.transform, 0f, -30f, ""));
            SceneKit.Set(detailView, "_equippedFlag", Inactive("Equipped", details.transform));

            InventoryController inventory = go.AddComponent<InventoryController>();
            SceneKit.Set(inventory, "_inventoryGridController", gridController);
            SceneKit.Set(inventory, "_inventorySpellSlotsController", spellSlots);
            SceneKit.Set(inventory, "_inventoryWeaponSlotController", weaponSlot);
            SceneKit.Set(inventory, "_inventoryAmuletSlotsController", amuletSlots);
            SceneKit.Set(inventory, "_inventoryItemDetailView", detailView);
            // The sub-category prompts at x -200 and 200 also use the inventory key. Three toggles
            // at x -100, 0 and 100 on the 350 row are named for spells, amulets and story. The
            // unequip hint starts hidden.
            SceneKit.Set(inventory, "_categoryLeftKeyImage", KeyImage("SubCategoryLeft", go.transform, -200f, KeysUISO.EKey.inventory));
            SceneKit.Set(inventory, "_categoryRightKeyImage", KeyImage("SubCategoryRight", go.transform, 200f, KeysUISO.EKey.inventory));
            SceneKit.Set(inventory, "_spellsToggle", Toggle("SpellsTab", go.transform, -100f, 350f));
            SceneKit.Set(inventory, "_amuletsToggle", Toggle("AmuletsTab", go.transform, 0f, 350f));
            SceneKit.Set(inventory, "_storyToggle", Toggle("StoryTab", go.transform, 100f, 350f));
            SceneKit.Set(inventory, "_unequipHint", Inactive("UnequipHint", go.transform));
            return inventory;
        }

        private static GameObject Inactive(string name, Transform parent)
        {
            // Creates a UI child at the parent's origin and deactivates it before returning, so
            // anything the caller adds afterwards goes onto an inactive object.
            GameObject go = SceneKit.Ui(name, parent, 0f, 0f);
            go.SetActive(false);
            return go;
        }

        private static ButtonItemPickable[] ItemButtons(string name, Transform parent, int count)
        {
            // Buttons are named by appending the index, such as "Spell0", "Spell1" and "Spell2",
            // and stacked 60 apart going down from y 0. A count of 0 gives an empty array.
            ButtonItemPickable[] buttons = new ButtonItemPickable[count];
            for (int i = 0; i < count; i++)
            {
                GameObject go = SceneKit.Ui(name + i, parent, 0f, -i * 60f);
                buttons[i] = FillItemButton(go, false);
            }
            return buttons;
        }

        private static ButtonItemPickable CreateItemButtonPrefab()
        {
            // The grid's button prefab and the slot buttons are both filled by FillItemButton, so
            // they share one child layout.
            GameObject prefab = Engine.CreatePrefab("ButtonItemPickable", typeof(RectTransform));
            return FillItemButton(prefab, true);
        }

        private static ButtonItemPickable FillItemButton(GameObject go, bool prefab)
        {
            // The root Image is added before ButtonExpanded. The child order Icon, Border,
            // AmountBackground puts the border over the icon. The amount text sits inside its
            // background at (20, -20), to the lower right of the button's centre. The pickable
            // also receives two border sprites, one for selected and one for picked.
            go.AddComponent<Image>();
            ButtonExpanded button = go.AddComponent<ButtonExpanded>();
            Image icon = SceneKit.Ui("Icon", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            Image border = SceneKit.Ui("Border", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            GameObject amountBackground = SceneKit.Ui("AmountBackground", go.transform, 20f, -20f, typeof(Image));
            TextMeshProUGUI amount = SceneKit.Text("Amount", amountBackground.transform, 0f, 0f, "");
            ButtonItemPickable pickable = go.AddComponent<ButtonItemPickable>();
            Engine.SetField(pickable, "_itemIconImage", icon);
            Engine.SetField(pickable, "_borderImage", border);
            Engine.SetField(pickable, "_buttonComponent", button);
            Engine.SetField(pickable, "_amountTextBackground", amountBackground);
            Engine.SetField(pickable, "_amountText", amount);
            Engine.SetField(pickable, "_borderSpriteSelected", SceneKit.Placeholder("border_selected"));
            Engine.SetField(pickable, "_borderSpritePicked", SceneKit.Placeholder("border_picked"));
            return pickable;
        }

        /// <summary>
        /// The skill tree tab's frame: the spell and buff trees (empty until their data is
        /// given), the upgrades view, the category toggles and the detail texts.
        /// </summary>
        private static SkillTreeController BuildSkillTree(Transform parent, CharacterMenuController menu)
        {
            // Spells and buffs each get one category, built inactive with an empty node list,
            // while upgrades is a bare inactive UIView. The name, cost and details texts stack at
            // x 300, 30 apart.
            GameObject go = SceneKit.Ui("SkillTree", parent, 0f, 0f);
            SkillTreeController skillTree = go.AddComponent<SkillTreeController>();
            SceneKit.Set(skillTree, "_spellsView", SkillTreeCategory("Spells", go.transform, menu));
            SceneKit.Set(skillTree, "_buffsView", SkillTreeCategory("Buffs", go.transform, menu));
            GameObject upgrades = Inactive("Upgrades", go.transform);
            SceneKit.Set(skillTree, "_upgradesView", upgrades.AddComponent<UIView>());
            SceneKit.Set(skillTree, "_spellsToggle", Toggle("SpellsTab", go.transform, -100f, 350f));
            SceneKit.Set(skillTree, "_buffsToggle", Toggle("BuffsTab", go.transform, 0f, 350f));
            SceneKit.Set(skillTree, "_upgradesToggle", Toggle("UpgradesTab", go.transform, 100f, 350f));
            SceneKit.Set(skillTree, "_itemName", SceneKit.Text("Name", go.transform, 300f, 0f, ""));
            SceneKit.Set(skillTree, "_itemCost", SceneKit.Text("Cost", go.transform, 300f, -30f, ""));
            SceneKit.Set(skillTree, "_itemDetails", SceneKit.Text("Details", go.transform, 300f, -60f, ""));
            return skillTree;
        }

        private static SkillTreeCategoryManager SkillTreeCategory(string name, Transform parent, CharacterMenuController menu)
        {
            GameObject go = Inactive(name, parent);
            SkillTreeCategoryManager category = go.AddComponent<SkillTreeCategoryManager>();
            // Each category points back at the character menu controller and gets its own "Lines"
            // child, passed as a RectTransform.
            SceneKit.Set(category, "_characterScreen", menu);
            SceneKit.Set(category, "_nodeList", new List<SkillTreeNode>());
            SceneKit.Set(category, "_linesParent", (RectTransform)SceneKit.Ui("Lines", go.transform, 0f, 0f).transform);
            return category;
        }

        /// <summary>
        /// The map tab: the content that pans under the crosshair at 400 pixels a second, the
        /// player's indicator, the areas that the save reveals, the marker prefabs, the markers
        /// count and the button that takes the player back to the last save point.
        /// </summary>
        private static MapController BuildMap(Transform parent)
        {
            // The player indicator and the areas are children of Content rather than of the map.
            // They move whenever Content moves, while the crosshair and the markers text stay
            // where they are.
            GameObject go = SceneKit.Ui("Map", parent, 0f, 0f);
            RectTransform content = (RectTransform)SceneKit.Ui("Content", go.transform, 0f, 0f).transform;
            RectTransform playerIndicator = (RectTransform)SceneKit.Ui("PlayerIndicator", content, 0f, 0f, typeof(Image)).transform;
            Image crosshair = SceneKit.Ui("Crosshair", go.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            TextMeshProUGUI markers = SceneKit.Text("Markers", go.transform, 0f, -400f, "");

            // Areas are placed 200 apart along x (0, 200 and 400 for three). Each stores its index
            // and an empty list of predefined markers.
            MapArea[] areas = new MapArea[MapAreaCount];
            for (int i = 0; i < areas.Length; i++)
            {
                GameObject area = SceneKit.Ui("Area" + i, content, i * 200f, 0f, typeof(Image));
                areas[i] = area.AddComponent<MapArea>();
                SceneKit.Set(areas[i], "_index", i);
                SceneKit.Set(areas[i], "_predefinedMarkers", new List<MapPredefinedMarker>());
            }
            // Each area shows the passage art toward its undiscovered neighbour.
            for (int i = 0; i < areas.Length; i++)
            {
                // The links are made in a second loop because each one refers to areas[i + 1],
                // which must already exist. Area i links only to area i + 1, through a
                // "TransitionTo(i+1)" image 100 to its right. With three areas, Area0 links to
                // Area1, Area1 to Area2, and Area2 gets an empty list.
                List<MapArea.MapConnection> connections = new List<MapArea.MapConnection>();
                if (i + 1 < areas.Length)
                {
                    GameObject transition = SceneKit.Ui("TransitionTo" + (i + 1), areas[i].transform, 100f, 0f, typeof(Image));
                    connections.Add(new MapArea.MapConnection { Target = areas[i + 1], Transitions = new List<GameObject> { transition } });
                }
                SceneKit.Set(areas[i], "_connections", connections);
            }

            // The recovery button starts hidden, with a fill image and a hold duration of
            // DisasterRecoveryHold, which is 5.
            GameObject recovery = SceneKit.Ui("DisasterRecovery", go.transform, 0f, -450f);
            Image fill = SceneKit.Ui("Fill", recovery.transform, 0f, 0f, typeof(Image)).GetComponent<Image>();
            recovery.SetActive(false);
            DisasterRecoveryButton recoveryButton = recovery.AddComponent<DisasterRecoveryButton>();
            SceneKit.Set(recoveryButton, "_holdDuration", DisasterRecoveryHold);
            SceneKit.Set(recoveryButton, "_fillImage", fill);

            MapController map = go.AddComponent<MapController>();
            SceneKit.Set(map, "_contentTransform", content);
            SceneKit.Set(map, "_playerIndicator", playerIndicator);
            // The pan speed is 400. Of the three marker prefabs, only the save indicator gets the
            // Doppel child. The map's own predefined marker array is empty.
            SceneKit.Set(map, "_scrollSpeed", 400f);
            SceneKit.Set(map, "_saveIndicatorPrefab", MapElementPrefab<MapSaveIndicator>("MapSaveIndicator", true));
            SceneKit.Set(map, "_customMarkPrefab", MapElementPrefab<MapCustomMark>("MapCustomMark", false));
            SceneKit.Set(map, "_graveIndicatorPrefab", MapElementPrefab<MapGraveIndicator>("MapGraveIndicator", false));
            SceneKit.Set(map, "_crosshairImage", crosshair);
            SceneKit.Set(map, "_crosshairSpriteNormal", SceneKit.Placeholder("crosshair"));
            SceneKit.Set(map, "_crosshairSpriteMagnetized", SceneKit.Placeholder("crosshair_magnetized"));
            SceneKit.Set(map, "_markersText", markers);
            SceneKit.Set(map, "_disasterRecoveryButton", recoveryButton);
            SceneKit.Set(map, "_mapAreas", areas);
            SceneKit.Set(map, "_predefinedMarkers", new MapPredefinedMarker[0]);
            return map;
        }

        private static T MapElementPrefab<T>(string name, bool withDoppelIndicator) where T : MapElement
        {
            // Every map element prefab has a RectTransform and an Image from creation. When
            // withDoppelIndicator is set, a "Doppel" image 20 above the root goes into
            // _doppelIndicator. Otherwise that field keeps whatever value the component starts
            // with.
            GameObject prefab = Engine.CreatePrefab(name, typeof(RectTransform), typeof(Image));
            T element = prefab.AddComponent<T>();
            if (withDoppelIndicator)
            {
                GameObject doppel = SceneKit.Ui("Doppel", prefab.transform, 0f, 20f, typeof(Image));
                Engine.SetField(element, "_doppelIndicator", doppel);
            }
            return element;
        }
    }
}
