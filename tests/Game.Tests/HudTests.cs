using System.Linq;
using MoonscarsUI;
using SaveSystem;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J09 level streaming, J10 camera, J11 HUD and messages, J12 pause and character menu with
    /// disaster recovery, J36 map and J44 achievements, each from the program's start.
    /// </summary>
    public class HudTests : HudWorld
    {
        // ---- J09 ----

        /// <summary>The root scene's default spawn point.</summary>
        private static readonly Vector2 Spawn = new Vector2(12f, 3f);

        /// <summary>
        /// A chunk scene with its streaming boxes around a centre (enable, disable, load and unload
        /// nested at 10, 15, 20 and 25 units), its level root and a functional scene beside it.
        /// </summary>
        private static void AddChunk(string name, Vector2 centre)
        {
            string functional = name + "_Functional";
            Engine.RegisterScene(name, scene =>
            {
                GameObject root = new GameObject(name + "_Root");
                root.AddComponent<AdditiveSceneController>();
                Engine.SetField(root.GetComponent<AdditiveSceneController>(), "_functionalSceneName", functional);
                new GameObject("Ground").transform.SetParent(root.transform, false);
            });
            Engine.RegisterScene(functional, scene => new GameObject(name + "_Enemies"));

            SceneBounds bounds = new SceneBounds
            {
                BoundingBox = Box(centre, 10f),
                EnableBox = Box(centre, 10f),
                DisableBox = Box(centre, 15f),
                LoadBox = Box(centre, 20f),
                UnloadBox = Box(centre, 25f),
            };
            AssetDatabaseSO.Instance.SceneDatabase.AddScene(name, functional, bounds);
        }

        private static SceneBoundsBox Box(Vector2 centre, float halfSize)
        {
            return new SceneBoundsBox { center = centre, size = new Vector2(halfSize * 2f, halfSize * 2f) };
        }

        private static bool Loaded(string scene)
        {
            return SceneManager.GetSceneByName(scene).isLoaded;
        }

        private static bool RootActive(string chunk)
        {
            return SceneManager.GetSceneByName(chunk).GetRootGameObjects()[0].activeSelf;
        }

        [Fact]
        public void J09_ChunksLoadEnableDisableAndUnloadAroundPlayer()
        {
            StartProgram();
            AddChunk("Chunk_Spawn", Spawn);
            AddChunk("Chunk_East", new Vector2(112f, 3f));
            Type("enter", "enter", "enter");
            Engine.Tap("enter");
            Engine.Step(60);
            PlayerController player = Find<PlayerController>();
            Float(player);
            MovePlayer(player, Spawn, 10);

            // Around the spawn: its chunk and the chunk's functional scene are in and enabled.
            Assert.True(Loaded("Chunk_Spawn"));
            Assert.True(Loaded("Chunk_Spawn_Functional"));
            Assert.True(RootActive("Chunk_Spawn"));
            Assert.True(RootActive("Chunk_Spawn_Functional"));
            Assert.False(Loaded("Chunk_East"));
            Assert.Same(SceneStreamerController.Instance.GetActiveSceneControllers().Single(), Find<AdditiveSceneController>());

            // Outside the disable box but inside the unload box: kept loaded, switched off.
            MovePlayer(player, new Vector2(Spawn.x + 18f, 3f), 10);
            Assert.True(Loaded("Chunk_Spawn"));
            Assert.False(RootActive("Chunk_Spawn"));
            Assert.False(RootActive("Chunk_Spawn_Functional"));

            // Back inside the enable box: switched on again.
            MovePlayer(player, Spawn, 10);
            Assert.True(RootActive("Chunk_Spawn"));

            // Far east: the spawn chunk and its functional scene go, the east chunk comes in.
            MovePlayer(player, new Vector2(112f, 3f), 20);
            Assert.False(Loaded("Chunk_Spawn"));
            Assert.False(Loaded("Chunk_Spawn_Functional"));
            Assert.True(Loaded("Chunk_East"));
            Assert.True(RootActive("Chunk_East"));

            // Back at the spawn its chunk streams in again, functional scene and all; streaming
            // reports loading until the functional scene is in.
            player.PlayerPawn.Teleport(Spawn);
            for (int frame = 0; frame < 20; frame++)
            {
                Engine.Step();
                Assert.True(SceneStreamerController.Instance.LoadingInProgress || Loaded("Chunk_Spawn_Functional"), "frame " + frame);
            }
            Assert.False(Loaded("Chunk_East"));
            Assert.True(RootActive("Chunk_Spawn"));
            Assert.True(RootActive("Chunk_Spawn_Functional"));
            Assert.False(SceneStreamerController.Instance.LoadingInProgress);
            Assert.Single(Object.FindObjectsOfType<SceneStreamerController>());
            Assert.Empty(Errors);
        }

        // ---- J10 ----

        private static Vector3 CameraPosition => CameraController.Instance.transform.position;

        private static float CameraSize => CameraController.Instance.Camera.orthographicSize;

        [Fact]
        public void J10_CameraFollowsPlayerZonesShakesAndParallax()
        {
            PlayerController player = EnterWorld();
            float height = AssetDatabaseSO.Instance.CameraSettings.AddHeight;
            float defaultSize = CameraSize;

            // A camera zone where the player stands holds the camera at its target, zoomed in.
            Vector3 at = player.transform.position;
            GameObject zone = Placed("CameraZone", at);
            TriggerBox(zone, new Vector2(6f, 6f));
            GameObject target = new GameObject("Target");
            target.transform.position = at + new Vector3(4f, 2f, 0f);
            target.transform.SetParent(zone.transform, true);
            CameraZone cameraZone = zone.AddComponent<CameraZone>();
            Engine.SetField(cameraZone, "_targetPositionTransform", target.transform);
            Engine.SetField(cameraZone, "_affectZoom", true);
            Engine.SetField(cameraZone, "_targetZoom", 3f);
            zone.SetActive(true);
            Seconds(3f);
            Assert.True(Vector2.Distance(target.transform.position, CameraPosition) < 0.05f, "camera at " + CameraPosition);
            Assert.Equal(3f, CameraSize, 1);

            // Leaving the zone: the camera eases back onto the player and its own zoom.
            MovePlayer(player, (Vector2)at + new Vector2(20f, 0f));
            Seconds(3f);
            Vector2 onPlayer = (Vector2)player.transform.position + new Vector2(0f, height);
            Assert.True(Vector2.Distance(onPlayer, CameraPosition) < 0.05f, "camera at " + CameraPosition);
            Assert.Equal(defaultSize, CameraSize, 1);

            // A shake offsets the view for its duration, then the view settles back.
            new CameraShakeProperties { TranslateX = AnimationCurve.Linear(0f, 0.5f, 1f, 0.5f), Duration = 0.5f }.Apply();
            Engine.Step();
            Assert.Equal(onPlayer.x + 0.5f, CameraPosition.x, 1);
            Seconds(0.6f);
            Assert.Equal(onPlayer.x, CameraPosition.x, 1);

            // A parallax layer at half strength keeps half of the camera's travel.
            GameObject origin = new GameObject("ParallaxOrigin");
            origin.transform.position = new Vector3(CameraPosition.x, CameraPosition.y, 0f);
            GameObject content = new GameObject("Mountains");
            content.transform.position = new Vector3(origin.transform.position.x, 0f, 5f);
            GameObject layer = Placed("Parallax", Vector3.zero);
            ParallaxLayer parallax = layer.AddComponent<ParallaxLayer>();
            Engine.SetField(parallax, "_origin", origin.transform);
            Engine.SetField(parallax, "_content", content.transform);
            Engine.SetField(parallax, "_parallaxCoeficient", new Vector2(0.5f, 0f));
            layer.SetActive(true);
            Engine.Step();
            float start = content.transform.position.x;
            MovePlayer(player, (Vector2)player.transform.position + new Vector2(10f, 0f));
            Seconds(3f);
            Assert.Equal(start + 5f, content.transform.position.x, 1);
            Assert.Equal(5f, content.transform.position.z);
            Assert.Empty(Errors);
        }

        private static Transform Point(string name, Transform parent, float x, float y)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector3(x, y, 0f);
            return go.transform;
        }

        /// <summary>
        /// In an arena the camera holds to its limits: the player's place inside the arena's player
        /// bounds is mapped onto the camera's limits, clamped at their ends.
        /// </summary>
        [Fact]
        public void CameraArenaMapsPlayerBoundsOntoCameraLimits()
        {
            PlayerController player = EnterWorld();
            CameraController.Instance.Camera.aspect = 16f / 9f;
            GameObject arena = Placed("Arena", new Vector3(20f, 3f, 0f));
            TriggerBox(arena, new Vector2(40f, 30f));
            CameraZoneArena zone = arena.AddComponent<CameraZoneArena>();
            Engine.SetField(zone, "_targetPositionTransform", Point("Target", arena.transform, 12f, 3f));
            Engine.SetField(zone, "_playerBoundsLeftBottom", Point("PlayerLB", arena.transform, 2f, -7f));
            Engine.SetField(zone, "_playerBoundsRightTop", Point("PlayerRT", arena.transform, 22f, 13f));
            Engine.SetField(zone, "_cameraLimitLeftBottom", Point("CameraLB", arena.transform, 7f, 0f));
            Engine.SetField(zone, "_cameraLimitRightTop", Point("CameraRT", arena.transform, 17f, 6f));
            arena.SetActive(true);

            MovePlayer(player, new Vector2(20f, 3f));
            Seconds(3f);
            Assert.True(Vector2.Distance(new Vector2(16f, 3f), CameraPosition) < 0.05f, "camera at " + CameraPosition);
            MovePlayer(player, new Vector2(35f, -10f));
            Seconds(3f);
            Assert.True(Vector2.Distance(new Vector2(17f, 0f), CameraPosition) < 0.05f, "camera at " + CameraPosition);

            // Out of the arena the camera follows the player again.
            MovePlayer(player, new Vector2(60f, 3f));
            Seconds(3f);
            Assert.Equal(60f, CameraPosition.x, 1);
            Assert.Empty(Errors);
        }

        // ---- J11 ----

        private static T Hud<T>(string path) where T : Component
        {
            return GameObject.Find("ScreenUI").transform.Find(path).GetComponent<T>();
        }

        [Fact]
        public void J11_HudShowsCurrencyMessagesAnnouncementsFadesAndHealthBars()
        {
            PlayerController player = EnterWorld();
            ScreenUIController hud = ScreenUIController.Instance;

            // The currency counter follows the player's gold.
            TextMeshProUGUI gold = Hud<TextMeshProUGUI>("HUD/Currency/BonePowder/Amount");
            int before = PlayerInventory.GoldCurrent;
            PlayerInventory.AddGoldCurrentInstance(35);
            Assert.Equal((before + 35).ToString(), gold.text);

            // A system message stacks with its background for five seconds.
            hud.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.BPAdded, null, 35);
            SystemMessageElement message = Find<SystemMessageElement>();
            Assert.Equal("+35 bone powder", message.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.True(Hud<Image>("SystemMessages").enabled);
            Seconds(5.5f);
            Assert.Null(Find<SystemMessageElement>());
            Assert.False(Hud<Image>("SystemMessages").enabled);

            // An announcement shows its localized text, then fades away.
            hud.ShowAnnouncement(AnnouncementsController.EAnnouncementType.UpgradeHealth);
            Seconds(1f);
            Assert.Equal("Your health has increased.", Hud<TextMeshProUGUI>("Announcements/Group/Text").text);
            Assert.True(Hud<CanvasGroup>("Announcements/Group").gameObject.activeSelf);
            Seconds(1.5f);
            Assert.False(Hud<CanvasGroup>("Announcements/Group").gameObject.activeSelf);

            // The black screen fades in and out; the letterbox slides in and back out.
            Image black = Hud<Image>("BlackScreen");
            hud.BlackScreenController.FadeIn(0.5f);
            Seconds(0.6f);
            Assert.True(black.enabled);
            Assert.Equal(1f, black.color.a);
            hud.BlackScreenController.FadeOut(0.5f);
            Seconds(0.6f);
            Assert.False(black.enabled);
            RectTransform top = Hud<RectTransform>("LetterBox/Top");
            hud.LetterBoxController.Slide(true, 0.5f);
            Seconds(0.6f);
            Assert.Equal(0f, top.anchoredPosition.y);
            hud.LetterBoxController.Slide(false, 0.5f);
            Seconds(0.6f);
            Assert.Equal(80f, top.anchoredPosition.y);

            // A boss's bar carries its name and follows its health; the HUD hides for a menu.
            GameObject boss = Placed("Boss", Vector3.zero);
            HealthEntity health = boss.AddComponent<HealthEntity>();
            Engine.SetField(health, "_maxHP", 120);
            Engine.SetField(health, "_receivers", new DamageReceiver[0]);
            boss.SetActive(true);
            hud.ShowUnitHealthbar(health, "The Sculptor");
            health.TakeDamage(30f, null, out bool killed);
            Engine.Step();
            Assert.Equal("The Sculptor", Hud<TextMeshProUGUI>("BossHealthbar/Name").text);
            Assert.Equal(0.75f, Hud<Image>("BossHealthbar/Healthbar/Health").fillAmount, 3);
            hud.HideUnitHealthbar();
            Assert.False(Hud<RectTransform>("BossHealthbar").gameObject.activeSelf);

            // An enemy's own bar over its head shows at the first hit and fades out at its death.
            GameObject enemy = Placed("Enemy", new Vector3(30f, 0f, 0f));
            GameObject head = new GameObject("HealthbarPosition");
            head.transform.SetParent(enemy.transform, false);
            HealthEntity enemyHealth = enemy.AddComponent<HealthEntity>();
            Engine.SetField(enemyHealth, "_maxHP", 40);
            Engine.SetField(enemyHealth, "_receivers", new DamageReceiver[0]);
            Engine.SetField(enemyHealth, "_useHealthbar", true);
            Engine.SetField(enemyHealth, "_healthbarPosition", head.transform);
            enemy.SetActive(true);
            UnitHealthbar bar = head.GetComponentInChildren<UnitHealthbar>();
            Assert.Equal(0f, bar.GetComponent<CanvasGroup>().alpha);
            enemyHealth.TakeDamage(10f, null, out killed);
            Seconds(0.5f);
            Assert.Equal(1f, bar.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0.75f, bar.transform.Find("Health").GetComponent<Image>().fillAmount, 3);

            // A spell put in a slot shows in that slot of the HUD.
            PlayerItemSpell spell = ScriptableObject.CreateInstance<PlayerItemSpell>();
            spell.Icon = new Sprite();
            PlayerInventory.EquipSpell(spell, 1);
            Engine.Step();
            Assert.Same(spell.Icon, Hud<Image>("HUD/Spells/Spell1/Icon").sprite);
            hud.HudController.HideForInventory(true);
            Assert.False(Hud<RectTransform>("HUD/Spells").gameObject.activeSelf);
            hud.HudController.HideForInventory(false);
            Assert.True(Hud<RectTransform>("HUD/Spells").gameObject.activeSelf);

            // The player's bars: a hit lowers and shakes the health bar; each available mana bar
            // holds its block's share of the mana (two blocks of 125 are available).
            RectTransform healthBar = Hud<RectTransform>("HUD/PlayerStatus/HealthBar");
            CombatKit.Swing(CombatKit.Hitbox(player.transform.Find("HurtBox").position, Host.CombatContent.PlayerLayer, new DamageTriggerProperties { Damage = 25 }));
            Assert.Equal(0.75f, healthBar.Find("Fill").GetComponent<Image>().fillAmount, 3);
            Assert.NotEqual(0f, healthBar.localPosition.x, 1);
            PlayerInventory.ModifyMana(-50);
            Assert.Equal(1f, Hud<Image>("HUD/PlayerStatus/ManaBar/Fill0").fillAmount, 3);
            Assert.Equal(0.6f, Hud<Image>("HUD/PlayerStatus/ManaBar/Fill1").fillAmount, 3);
            Assert.False(Hud<Image>("HUD/PlayerStatus/ManaBar/Fill2").gameObject.activeSelf);

            // After a respawn the new HUD shows the refilled mana and the new player's hits.
            SceneController.Instance.RespawnPlayer(false, false);
            Engine.Step(2);
            Assert.Equal(1f, Hud<Image>("HUD/PlayerStatus/ManaBar/Fill1").fillAmount, 3);
            Assert.False(Hud<Image>("HUD/PlayerStatus/ManaBar/Fill2").gameObject.activeSelf);
            player = SceneController.Instance.Player;
            CombatKit.Swing(CombatKit.Hitbox(player.transform.Find("HurtBox").position, Host.CombatContent.PlayerLayer, new DamageTriggerProperties { Damage = 50 }));
            Assert.Equal(0.5f, Hud<Image>("HUD/PlayerStatus/HealthBar/Fill").fillAmount, 3);
            Assert.Empty(Errors);
        }
    
        // ---- J12 ----

        private static CharacterMenuController Menu => Find<CharacterMenuController>();

        private static bool TabShown(string tab)
        {
            return GameObject.Find("ScreenUI").transform.Find("CharacterMenu/" + tab).gameObject.activeSelf;
        }

        [Fact]
        public void J12_PauseMenuTabsCloseAndDisasterRecovery()
        {
            PlayerController player = EnterWorld();

            // The inventory key opens the menu on its inventory tab, pauses and locks the player.
            Type("tab");
            Assert.NotNull(Menu);
            Assert.True(Menu.IsViewActive);
            Assert.True(TabShown("Inventory"));
            Assert.Equal(0f, Time.timeScale);
            Assert.False(PlayerInputFacade.Instance.GameInputEnabled);
            Assert.False(GameObject.Find("ScreenUI").transform.Find("HUD/Spells").gameObject.activeSelf);

            // The first opening explains the inventory in a popup, closed with submit.
            Seconds(0.5f);
            Assert.True(GenericPopupWindow.IsAnyActive);
            Seconds(0.5f);
            Type("enter");
            Assert.False(GenericPopupWindow.IsAnyActive);

            // The category keys walk the tabs and wrap around.
            Type("e");
            Assert.True(TabShown("SkillTree"));
            Assert.False(TabShown("Inventory"));
            Type("e", "e");
            Assert.True(TabShown("Menu"));
            Type("e");
            Assert.True(TabShown("Inventory"));
            Type("q");
            Assert.True(TabShown("Menu"));
            Assert.True(GameObject.Find("ScreenUI").transform.Find("CharacterMenu/Menu/MainMenu").gameObject.activeSelf);

            // Cancel closes it: time runs, the player moves, the HUD is back.
            Type("escape");
            Assert.Null(Menu);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);
            Assert.True(GameObject.Find("ScreenUI").transform.Find("HUD/Spells").gameObject.activeSelf);

            // Disaster recovery: on the map, holding the alternate input for five seconds takes the
            // player back to the last save point it rested at.
            SavePointsDatabaseSO.SavePointInfo hub = AssetDatabaseSO.Instance.SavePointsDatabase.AllSavePoints.First();
            SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData().SavePointGUID = hub.GUID;
            MovePlayer(player, new Vector2(60f, 20f));
            Type("m");
            Assert.True(TabShown("Map"));
            DisasterRecoveryButton recovery = Find<DisasterRecoveryButton>();
            Assert.NotNull(recovery);
            Engine.Press("x");
            Seconds(2.5f);
            Assert.Equal(0.5f, recovery.transform.Find("Fill").GetComponent<Image>().fillAmount, 1);
            Seconds(3f);
            Engine.Release("x");
            Seconds(4f);
            Assert.Null(Menu);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Vector2.Distance(hub.PositionTeleport, player.transform.position) < 0.1f, "player at " + player.transform.position);
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);

            // The menu reopens on the tab it was closed on; the menu tab's last row leaves for the
            // main menu, keeping where the player stands.
            Type("tab");
            Assert.True(TabShown("Map"));
            Type("e");
            Assert.True(TabShown("Menu"));
            Type(Enumerable.Repeat("down", 12).ToArray());
            Vector2 safePlace = player.SaveGravePosition;
            Type("enter");
            Engine.Step(5);
            Assert.Equal("MainMenu", ActiveScene);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(safePlace, SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData().Position);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Letting go of the alternate input before the hold is complete starts over, and without
        /// a save point rested at the button is not offered.
        /// </summary>
        [Fact]
        public void DisasterRecoveryNeedsFullHoldAndASavePoint()
        {
            PlayerController player = EnterWorld();
            TutorialController.Instance.InventoryFirstTimeOpened = true;
            SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData().SavePointGUID = null;
            Type("m");
            Assert.True(TabShown("Map"));
            Assert.Null(Find<DisasterRecoveryButton>());
            Type("escape");

            SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData().SavePointGUID =
                AssetDatabaseSO.Instance.SavePointsDatabase.AllSavePoints.First().GUID;
            Vector3 at = player.transform.position;
            Type("m");
            DisasterRecoveryButton recovery = Find<DisasterRecoveryButton>();
            Engine.Press("x");
            Seconds(4f);
            Engine.Release("x");
            Engine.Step();
            Assert.Equal(0f, recovery.transform.Find("Fill").GetComponent<Image>().fillAmount);
            Engine.Press("x");
            Seconds(4f);
            Engine.Release("x");
            Seconds(3f);
            Assert.True(Menu.IsViewActive);
            Assert.Equal(at, player.transform.position);
            Assert.Empty(Errors);
        }

        // ---- J36 ----

        private static Transform Map => GameObject.Find("ScreenUI").transform.Find("CharacterMenu/Map");

        [Fact]
        public void J36_MapRevealsAreasAndShowsSaveGraveAndCustomMarkers()
        {
            PlayerController player = EnterWorld();
            // The player has opened the inventory before (no first-time popup over the map).
            TutorialController.Instance.InventoryFirstTimeOpened = true;
            WorldData world = SavesHandler.ActiveSave.WorldData;
            world.SetMapAreaDiscovered(0);
            world.AddGrave(out bool replaced, new Vector2(30f, 2f));
            // Away from the save points and the grave, so the crosshair rests on open map.
            MovePlayer(player, new Vector2(40f, 12f));

            // Walking into an area's unlocker reveals it, says so, and removes the unlocker.
            GameObject unlockerObject = Placed("MapAreaUnlocker", player.transform.position);
            TriggerBox(unlockerObject, new Vector2(2f, 3f));
            PlayerTrigger trigger = unlockerObject.AddComponent<PlayerTrigger>();
            MapAreaUnlocker unlocker = unlockerObject.AddComponent<MapAreaUnlocker>();
            Engine.SetField(unlocker, "_trigger", trigger);
            Engine.SetField(unlocker, "_index", 1);
            Engine.SetField(unlocker, "_nameAnnouncement", "The Outskirts");
            unlockerObject.SetActive(true);
            Engine.Step(3);
            Assert.True(world.GetIsMapAreaDiscovered(1));
            Assert.Equal("Map area discovered", Find<SystemMessageElement>().GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.True(unlockerObject == null);
            Seconds(0.5f);
            Assert.Equal("The Outskirts", GameObject.Find("ScreenUI").transform.Find("Announcements/Group/Text").GetComponent<TextMeshProUGUI>().text);

            // The map shows the discovered areas, the passage toward the undiscovered one, the
            // unlocked save points and the grave.
            Type("m");
            Assert.True(Map.gameObject.activeSelf);
            Assert.True(Map.Find("Content/Area0").gameObject.activeSelf);
            Assert.True(Map.Find("Content/Area1").gameObject.activeSelf);
            Assert.False(Map.Find("Content/Area2").gameObject.activeSelf);
            Assert.False(Map.Find("Content/Area0/TransitionTo1").gameObject.activeSelf);
            Assert.True(Map.Find("Content/Area1/TransitionTo2").gameObject.activeSelf);
            int unlockedSavePoints = AssetDatabaseSO.Instance.SavePointsDatabase.AllSavePoints.Count(p => world.GetIsSavePointUnlocked(p.GUID));
            Assert.Equal(unlockedSavePoints, Object.FindObjectsOfType<MapSaveIndicator>().Length);
            Assert.Single(Object.FindObjectsOfType<MapGraveIndicator>());

            // A custom marker goes on the crosshair and into the save; on it, the same input takes
            // it away again. Zoom doubles the map.
            Type("c");
            Assert.Single(world.MapCustomMarks);
            Assert.Equal((Vector2)player.transform.position, world.MapCustomMarks[0].PositionWorldSpace);
            Assert.Single(Object.FindObjectsOfType<MapCustomMark>());
            Assert.Equal("Markers: 1/5", Map.Find("Markers").GetComponent<TextMeshProUGUI>().text);
            Type("z");
            Assert.Equal(Vector3.one * 2f, Map.Find("Content").localScale);
            Type("z", "c");
            Assert.Empty(world.MapCustomMarks);
            Assert.Empty(Object.FindObjectsOfType<MapCustomMark>());

            // Scrolled off the marker with the keys, the crosshair places a second one.
            Type("c");
            Engine.Press("right");
            Seconds(0.5f);
            Engine.Release("right");
            Type("c");
            Assert.Equal(2, world.MapCustomMarks.Count);
            Assert.True(world.MapCustomMarks[1].PositionWorldSpace.x > player.transform.position.x + 20f);

            // Closing the map clears its markers; they are rebuilt from the save next time.
            Type("escape");
            Assert.Empty(Object.FindObjectsOfType<MapSaveIndicator>());
            Type("m");
            Assert.Equal(2, Object.FindObjectsOfType<MapCustomMark>().Length);
            Assert.Empty(Errors);
        }

        // ---- J44 ----

        /// <summary>
        /// The platform service's side, as a signed-in service answers: its data is in, and each
        /// stat write and unlock it receives is kept.
        /// </summary>
        private class SignedInService : AchievementsControllerBase
        {
            public readonly System.Collections.Generic.List<string> Unlocked = new System.Collections.Generic.List<string>();
            public readonly System.Collections.Generic.Dictionary<string, int> Stats = new System.Collections.Generic.Dictionary<string, int>();

            public override bool AchievementDataInitialized => true;

            public override void UpdateAchievementStat(AchievementBase achievement)
            {
                Stats[achievement.ID_GOG] = achievement.CurrentValue;
            }

            public override void CompleteAchievement(AchievementBase achievement)
            {
                Unlocked.Add(achievement.ID_GOG);
            }
        }

        [Fact]
        public void J44_AchievementsProgressFromGameEventsAndUnlockOnPlatform()
        {
            SignedInService service = new SignedInService();
            typeof(AchievementsControllerBase).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, service);
            PlayerController player = EnterWorld();
            UnitController enemy = JobsPlayerWorld.BuildEnemy(player.transform.position + new Vector3(1.2f, 0f, 0f), 1000, true);
            Engine.Step(2);

            for (int i = 0; i < 9; i++)
            {
                JobsPlayerWorld.Parry(player, enemy);
            }
            Assert.Equal(9, service.Stats["ACH_PARRY"]);
            Assert.Empty(service.Unlocked);
            JobsPlayerWorld.Parry(player, enemy);
            JobsPlayerWorld.Parry(player, enemy);
            Assert.Equal(new[] { "ACH_PARRY" }, service.Unlocked);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// As the program runs here, the GOG service is never signed in: there is no platform
        /// controller, nothing progresses, and saving still works.
        /// </summary>
        [Fact]
        public void AchievementsWithoutPlatformServiceStayQuiet()
        {
            EnterWorld();
            Assert.False(GogGalaxyManager.IsInitialized());
            Assert.Null(AchievementsControllerBase.Instance);
            AchievementsManager.Instance.PlayerParried();
            SavesHandler.ActiveSave.SaveToDisk();
            Assert.Empty(Errors);
        }
}
}
