using System.Collections.Generic;
using MoonscarsDialogue;
using MoonscarsUI;
using NodeTree;
using SaveSystem;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J37 to J40: dialogue, scripted events, cutscenes and tutorials in the world entered from the
    /// program's start.
    /// </summary>
    public class StoryTests : StoryWorld
    {
        [Fact]
        public void J37_TalkingToNpcRunsDialogueBranchAndLineViews()
        {
            PlayerController player = EnterWorld();
            UnitController karina = Npc("npc_karina", Constants.Localization.ENpcNames.Karina);

            // Karina greets; a gate then picks the player's answer: the first link whose queries
            // pass wins, so a first meeting falls through to the last link. A line by a unit that
            // is not in the scene is passed over.
            DialogueDataSO dialogue = DialogueTree("Karina talk");
            NodeInfo greet = Node<DialogueNodeLine>(dialogue, ("_targetingPlayer", false), ("_targetUnitGUID", "npc_karina"), ("_spokenTerm", "Hello again."),
                ("_gruntSound", DialogueGruntsSO.EGruntType.Karina));
            NodeInfo gate = Node<DialogueNode>(dialogue);
            NodeInfo again = Node<DialogueNodeLine>(dialogue, ("_spokenTerm", "Good to see you."));
            NodeInfo first = Node<DialogueNodeLine>(dialogue, ("_spokenTerm", "Who are you?"));
            Link(dialogue, greet, gate);
            Link(dialogue, gate, again, Set(Query<DialogueQueryCheckFlagBool>(("_globalKey", "met_karina"), ("_isValue", true))));
            Link(dialogue, gate, first);
            Link(dialogue, first, Node<DialogueNodeLine>(dialogue, ("_targetingPlayer", false), ("_targetUnitGUID", "npc_gone"), ("_spokenTerm", "Gone.")));

            // Using the NPC's trigger runs the talk, which marks the meeting when it ends.
            EventTreeSO talk = EventTree("Karina");
            NodeInfo start = Node<Event_General_StartDialogue>(talk, ("_dialogueTree", dialogue));
            Link(talk, start, SetFlagNode(talk, "met_karina"));
            PlayerTrigger area = TriggerArea("KarinaTalk", typeof(EventTreeTrigger));
            EventTreeTrigger talkTrigger = area.GetComponent<EventTreeTrigger>();
            Engine.SetField(talkTrigger, "_eventTree", talk);
            Engine.SetField(talkTrigger, "_triggerActionType", EventTreeTrigger.ETriggerActionType.OnUse);
            area.gameObject.SetActive(true);
            Engine.Step(5);
            Assert.Null(Object.FindObjectOfType<DialogueView>());

            Type("e");
            DialogueView line = Object.FindObjectOfType<DialogueView>();
            Assert.NotNull(line);
            Assert.Same(karina.DialoguePositionTransform, line.transform.parent);
            Assert.Equal("Hello again.", Texts(line)[1]);
            Assert.Equal("Karina", Texts(line)[0]);

            // Submit closes the line; the gate sends the talk to the player's first-meeting answer.
            Type("enter");
            line = Object.FindObjectOfType<DialogueView>();
            Assert.NotNull(line);
            Assert.Same(player.DialoguePositionTransform, line.transform.parent);
            Assert.Equal("Who are you?", Texts(line)[1]);
            Assert.Null(Flag("met_karina"));

            Type("enter");
            Assert.Null(Object.FindObjectOfType<DialogueView>());
            Assert.Equal(true, Flag("met_karina"));
            Assert.Null(DialogueController.Instance.DialogueInstance);
            Assert.Contains("target unit not found", Assert.Single(Errors));
        }

        private static string[] Texts(DialogueView view)
        {
            TMPro.TextMeshProUGUI[] texts = view.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
            return new[] { texts[0].text, texts[1].text };
        }

        [Fact]
        public void J38_GateRunsEventTreeThatBranchesWaitsAndJoins()
        {
            PlayerController player = EnterWorld();
            Assert.NotNull(player);

            // The tree: set a flag, then three instant branches side by side: one that its query
            // lets through, one that its query stops, and one that triggers a receiver; the two
            // live branches join before a wait and the last flag. A second join after the wait
            // finds its one input already done and goes straight on.
            EventTreeSO tree = EventTree("Gate story");
            NodeInfo start = SetFlagNode(tree, "story_started");
            NodeInfo yes = SetFlagNode(tree, "branch_yes");
            NodeInfo no = SetFlagNode(tree, "branch_no");
            NodeInfo wait = Node<Event_General_Wait>(tree, ("_seconds", 0.5f));
            NodeInfo triggerDoor = Node<Event_General_TriggerEntity>(tree, ("_id", "door"));
            NodeInfo join = Node<Event_General_WaitForEvents>(tree);
            NodeInfo joinAfterWait = Node<Event_General_WaitForEvents>(tree);
            NodeInfo done = SetFlagNode(tree, "story_done");
            Link(tree, start, yes, Set(FlagIs("story_started", true)));
            Link(tree, start, no, Set(FlagIs("story_started", false)));
            Link(tree, start, triggerDoor);
            Link(tree, yes, join);
            Link(tree, triggerDoor, join);
            Link(tree, join, wait);
            Link(tree, wait, joinAfterWait);
            Link(tree, joinAfterWait, done);

            // A door's receiver, and the gate that the player's walking in opens.
            GameObject door = new GameObject("Door");
            door.SetActive(false);
            TriggerReceiver doorReceiver = door.AddComponent<TriggerReceiver>();
            Engine.SetField(doorReceiver, "_id", "door");
            door.SetActive(true);
            int doorTriggered = 0;
            doorReceiver.OnReceivedTriggerSimple += () => doorTriggered++;

            PlayerTrigger area = TriggerArea("GateArea", typeof(TriggerGate));
            TriggerGate gate = area.GetComponent<TriggerGate>();
            Engine.SetField(gate, "_collisionTriggers", new List<PlayerTrigger> { area });
            Engine.SetField(gate, "_triggerReceivers", new TriggerReceiver[0]);
            Engine.SetField(gate, "_spawnerDeaths", new List<UnitSpawner>());
            Engine.SetField(gate, "_cocoonDeaths", new List<Cocoon>());
            Engine.SetField(gate, "_triggerDirect", new TriggerReceiver[0]);
            Engine.SetField(gate, "_addItems", new PlayerItemBaseSO[0]);
            Engine.SetField(gate, "_useFlag", "gate_used");
            Engine.SetField(gate, "_eventTree", tree);
            area.gameObject.SetActive(true);

            // A gate whose query fails opens nothing, and is not marked as used for the next load.
            PlayerTrigger sealedArea = TriggerArea("SealedArea", typeof(TriggerGate));
            TriggerGate sealedGate = sealedArea.GetComponent<TriggerGate>();
            QuerySetList sealedQuery = ScriptableObject.CreateInstance<QuerySetList>();
            sealedQuery.AddNew<EventTreeQuerySet>("Query Set").List.Add(FlagIs("key_found", true));
            Engine.SetField(sealedGate, "_collisionTriggers", new List<PlayerTrigger> { sealedArea });
            Engine.SetField(sealedGate, "_triggerReceivers", new TriggerReceiver[0]);
            Engine.SetField(sealedGate, "_spawnerDeaths", new List<UnitSpawner>());
            Engine.SetField(sealedGate, "_cocoonDeaths", new List<Cocoon>());
            Engine.SetField(sealedGate, "_useFlag", "sealed_used");
            Engine.SetField(sealedGate, "_setFlagKey", "sealed_opened");
            Engine.SetField(sealedGate, "_querySetList", sealedQuery);
            sealedArea.gameObject.SetActive(true);

            Engine.Step(10);
            Assert.Null(Flag("sealed_used"));
            Assert.Null(Flag("sealed_opened"));
            Assert.Equal(true, Flag("gate_used"));
            Assert.Equal(true, Flag("story_started"));
            Assert.Equal(true, Flag("branch_yes"));
            Assert.Null(Flag("branch_no"));
            Assert.Equal(1, doorTriggered);
            Assert.Null(Flag("story_done"));

            Engine.Step(60);
            Assert.Equal(true, Flag("story_done"));
            // The gate has done its part; the template tree was never run itself.
            Assert.False(gate.gameObject.activeSelf);
            Assert.All(tree.Nodes, n => Assert.False(((EventBase)n.Node).Completed));
            Assert.Empty(Errors);
        }

        [Fact]
        public void J39_CutscenePlaysAndHoldingSubmitSkipsIt()
        {
            EnterWorld();

            // Walking in runs the intro cutscene once; the story goes on when it is over.
            EventTreeSO tree = EventTree("Intro");
            NodeInfo cutscene = Node<Event_General_RunCutscene>(tree, ("_cutsceneIndex", 0), ("_doFade", true));
            Link(tree, cutscene, SetFlagNode(tree, "intro_seen"));
            PlayerTrigger area = TriggerArea("IntroArea", typeof(EventTreeTrigger));
            EventTreeTrigger trigger = area.GetComponent<EventTreeTrigger>();
            Engine.SetField(trigger, "_eventTree", tree);
            Engine.SetField(trigger, "_triggerType", EventTreeTrigger.ETriggerType.OneTimePerSceneLoaded);
            area.gameObject.SetActive(true);

            // The screen fades to black for a second first.
            Engine.Step(30);
            Assert.False(SceneManager.GetSceneByName("CutsceneIntro").isLoaded);
            Engine.Step(45);
            Assert.True(SceneManager.GetSceneByName("CutsceneIntro").isLoaded);
            UnityEngine.UI.Image skipFill = GameObject.Find("SkipFill").GetComponent<UnityEngine.UI.Image>();
            Assert.Equal(0f, Time.timeScale);
            Assert.False(PlayerInputFacade.Instance.GameInputEnabled);
            Assert.True(ScreenUIController.Instance.IsInputDisabled);

            // A short press is not a skip: the fill drops back.
            Engine.Press("enter");
            Engine.Step(20);
            Assert.True(skipFill.fillAmount > 0f);
            Engine.Release("enter");
            Engine.Step(2);
            Assert.Equal(0f, skipFill.fillAmount);
            Assert.True(SceneManager.GetSceneByName("CutsceneIntro").isLoaded);
            Assert.Null(Flag("intro_seen"));

            // Holding submit for the skip time ends it and gives everything back.
            Engine.Press("enter");
            Engine.Step(70);
            Engine.Release("enter");
            Engine.Step(5);
            Assert.False(SceneManager.GetSceneByName("CutsceneIntro").isLoaded);
            Assert.Null(Flag("intro_seen"));
            // The black screen fades out before the story goes on.
            Engine.Step(65);
            Assert.Equal(true, Flag("intro_seen"));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);
            Assert.False(ScreenUIController.Instance.IsInputDisabled);
            Assert.Empty(Errors);
        }

        [Fact]
        public void J40_TutorialStagesAdvanceAndShowTheirHints()
        {
            // The player held in place, to stand at the save point.
            PlayerController player = MenuWorld.EnterWorld();
            TutorialController tutorial = TutorialController.Instance;
            PlayerItemSpell burst = ScriptableObject.CreateInstance<PlayerItemSpell>();
            burst.name = "Burst";
            Engine.SetField(tutorial, "_burstSpell", burst);
            Assert.Equal(WorldData.ETutorialStage.Start, tutorial.CurrentStage);
            Assert.False(tutorial.BraverySystemActive);

            // The tutorial wall beside the player, which any hit breaks while the burst is taught.
            GameObject wall = new GameObject("TutorialWall");
            wall.SetActive(false);
            wall.transform.position = player.transform.position + new Vector3(3f, 0.8f, 0f);
            wall.AddComponent<BoxCollider2D>().isTrigger = true;
            DamageReceiver wallReceiver = CombatKit.Fill(wall.AddComponent<DamageReceiver>(), "_onHitEffects", new Transform[0],
                "_bloodPrefabOmni", new Transform[0], "_bloodPrefabDirectional", new Transform[0], "_showDamageText", false);
            wallReceiver.MaskDamageType = CombatKit.EnemyLayer;
            CombatKit.Fill(wall.AddComponent<DestructableTutorial>(), "_damageReceiver", wallReceiver);
            wall.SetActive(true);

            // Holding the tutorial save point opens the skill tree to teach the burst, with a hint
            // that submit closes (the player has opened the inventory before); picking the burst up
            // equips it and tells so, and cancel then closes the menu.
            SavePoint savePoint = PlaceSavePoint(player, Host.ItemsContent.ChasmsSavePoint);
            Engine.SetField(savePoint, "_tutorialSkillTree", true);
            tutorial.InventoryFirstTimeOpened = true;
            HoldUse();
            Assert.Equal(WorldData.ETutorialStage.SpellLearning, tutorial.CurrentStage);
            Engine.Step(40);
            Type("enter");
            PlayerInventory.AddItemToInventory(burst);
            Assert.Equal(WorldData.ETutorialStage.SpellUse, tutorial.CurrentStage);
            Assert.Same(burst, PlayerInventory.SpellsEquipped[0]);
            Engine.Step(2);
            Assert.True(GameObject.Find("PopupSpellLearned").activeInHierarchy);
            Engine.Step(40);
            Type("enter", "escape");

            // Breaking the tutorial wall with it moves on to the bravery wait; walking into the
            // bravery trigger with no enemy engaged shows the bravery bar a little later.
            DamagingTrigger burstHit = CombatKit.Hitbox(wall.transform.position, CombatKit.EnemyLayer, new DamageTriggerProperties { Damage = 5 });
            burstHit.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            CombatKit.Swing(burstHit);
            Assert.True(wall == null);
            Assert.Equal(WorldData.ETutorialStage.WaitForBravery, tutorial.CurrentStage);
            PlayerTrigger braveryArea = TriggerArea("BraveryTutorial", typeof(TriggerTutorialBravery));
            Engine.SetField(braveryArea.GetComponent<TriggerTutorialBravery>(), "_trigger", braveryArea);
            braveryArea.gameObject.SetActive(true);
            Engine.Step(30);
            Assert.True(braveryArea == null);
            Assert.Equal(WorldData.ETutorialStage.WaitForBravery, tutorial.CurrentStage);
            Engine.Step(120);
            Assert.Equal(WorldData.ETutorialStage.HubStart, tutorial.CurrentStage);
            Assert.True(GameObject.Find("BraveryStatus").activeInHierarchy);

            // A world hint of this stage shows when the player walks in; one of another stage does not.
            UIView hubHint = WorldHint("HubHint", WorldData.ETutorialStage.HubStart);
            UIView laterHint = WorldHint("LaterHint", WorldData.ETutorialStage.HubInside);
            Engine.Step(5);
            Assert.True(hubHint.gameObject.activeSelf);
            Assert.False(laterHint.gameObject.activeSelf);
            Assert.Empty(Errors);
        }

        /// <summary>A world hint over the player's fall that needs the given tutorial stage.</summary>
        private static UIView WorldHint(string name, WorldData.ETutorialStage stage)
        {
            PlayerTrigger area = TriggerArea(name + "Area");
            GameObject hint = new GameObject(name);
            hint.SetActive(false);
            GameObject view = new GameObject(name + "Canvas", typeof(RectTransform));
            view.transform.SetParent(hint.transform, false);
            UIView canvas = view.AddComponent<UIView>();
            WorldspaceHint worldHint = hint.AddComponent<WorldspaceHint>();
            Engine.SetField(worldHint, "_canvas", canvas);
            Engine.SetField(worldHint, "_playerTrigger", area);
            Engine.SetField(worldHint, "_requireTutorialStep", true);
            Engine.SetField(worldHint, "_targetTutorialStage", stage);
            Engine.SetField(worldHint, "_hintsForKeyboardOnly", new GameObject[0]);
            Engine.SetField(worldHint, "_hintsForNotKeyboardOnly", new GameObject[0]);
            hint.SetActive(true);
            area.gameObject.SetActive(true);
            return canvas;
        }

        [Fact]
        public void DialogueThatHasNothingToSayLetsItsEventTreeGoOn()
        {
            EnterWorld();
            // The only line is for those met before; a first meeting has nothing to say.
            DialogueDataSO dialogue = DialogueTree("Only when met");
            NodeInfo gate = Node<DialogueNode>(dialogue);
            Link(dialogue, gate, Node<DialogueNodeLine>(dialogue, ("_spokenTerm", "Again you.")),
                Set(Query<DialogueQueryCheckFlagBool>(("_globalKey", "met_before"), ("_isValue", true))));
            EventTreeSO tree = EventTree("Maybe talk");
            NodeInfo talk = Node<Event_General_StartDialogue>(tree, ("_dialogueTree", dialogue));
            Link(tree, talk, SetFlagNode(tree, "after_talk"));

            EventTreeFacade.Instance.RunEventTree(tree);
            Engine.Step(2);

            Assert.Null(Object.FindObjectOfType<DialogueView>());
            Assert.Equal(true, Flag("after_talk"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void EventTreePickerTakesOneBranchAndATreeWithoutStartEndsUnrun()
        {
            EnterWorld();
            // A picker starts one of its passing targets, never a blocked one.
            EventTreeSO tree = EventTree("Pick one");
            NodeInfo picker = Node<Event_General_NextEventPicker>(tree);
            Link(tree, picker, SetFlagNode(tree, "pick_a"));
            Link(tree, picker, SetFlagNode(tree, "pick_b"));
            Link(tree, picker, SetFlagNode(tree, "pick_blocked"), Set(FlagIs("never_set", true)));
            bool? ran = null;
            EventTreeSO running = EventTreeFacade.Instance.RunEventTree(tree);
            running.OnEventTreeCompleted += (instance, completed) => ran = completed;
            Engine.Step(2);
            Assert.True(ran);
            Assert.Equal(1, (Flag("pick_a") == true ? 1 : 0) + (Flag("pick_b") == true ? 1 : 0));
            Assert.Null(Flag("pick_blocked"));
            Assert.True(running == null);

            // A tree with no starting event reports that it could not run, a frame later, so the
            // caller that gets it back can still listen.
            EventTreeSO empty = EventTree("Empty");
            bool? emptyRan = null;
            EventTreeFacade.Instance.RunEventTree(empty).OnEventTreeCompleted += (instance, completed) => emptyRan = completed;
            Assert.Null(emptyRan);
            Engine.Step(2);
            Assert.False(emptyRan);
            Assert.Null(EventTreeFacade.Instance.RunEventTree(null));
            Assert.Empty(Errors);
        }

        [Fact]
        public void CutsceneEndsWithItsTimelineAndCallsBackOnce()
        {
            EnterWorld();
            int completed = 0;
            CutsceneManager.Instance.RunCutscene(Constants.ECutscenes.Outro, false, () => completed++);
            Engine.Step(3);
            Assert.True(SceneManager.GetSceneByName("CutsceneOutro").isLoaded);

            // The timeline reaching its end stops the director.
            CutsceneController.Instance.GetComponent<UnityEngine.Playables.PlayableDirector>().Stop();
            Engine.Step(3);
            Assert.False(SceneManager.GetSceneByName("CutsceneOutro").isLoaded);
            Assert.Equal(1, completed);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PlayerInputFacade.Instance.GameInputEnabled);
            Assert.Empty(Errors);
        }

        [Fact]
        public void InteractionHintFadesInOnEnterAndOutWhileControlsAreLocked()
        {
            EnterWorld();
            PlayerTrigger area = TriggerArea("LeverHint", typeof(HintInteractable));
            GameObject view = new GameObject("HintView", typeof(RectTransform), typeof(CanvasGroup));
            view.transform.SetParent(area.transform, false);
            GameObject border = new GameObject("FillBorder");
            border.transform.SetParent(view.transform, false);
            HintInteractable hint = area.GetComponent<HintInteractable>();
            Engine.SetField(hint, "_playerTrigger", area);
            Engine.SetField(hint, "_canvasGroup", view.GetComponent<CanvasGroup>());
            Engine.SetField(hint, "_holdProgressImage", border.AddComponent<UnityEngine.UI.Image>());
            Engine.SetField(hint, "_fillBorder", border);
            area.gameObject.SetActive(true);
            CanvasGroup canvas = view.GetComponent<CanvasGroup>();
            Assert.Equal(0f, canvas.alpha);

            Engine.Step(30);
            Assert.Equal(1f, canvas.alpha);

            PlayerInputFacade.Instance.RetainLockControls();
            Engine.Step(30);
            Assert.Equal(0f, canvas.alpha);
            PlayerInputFacade.Instance.ReleaseLockControls();
            Engine.Step(30);
            Assert.Equal(1f, canvas.alpha);
            Assert.Empty(Errors);
        }
    }
}
