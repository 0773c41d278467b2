/*
 * Holds the game's shared constants in nested static classes. It covers localization term paths
 * and per-platform language codes, player limits and action enums, scene and spawn timings,
 * physics contact filters, layer masks and layer indices, progression caps, animator parameter
 * names, and AI, UI, editor and input values. The dictionaries map enum values or language names
 * to localization term paths. Physics filters and layer indices are static fields computed from
 * layer names when that class is first used, so those layers must exist in the project.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public static class Constants
{
    /// <summary>
    /// Unity stores enums by integer value, so reordering members changes what saved data means.
    /// </summary>
    [System.Serializable]
    public enum EPlatform
    {
        xBox, PC, Switch, PS4
    }

    /// <summary>
    /// A mutable static field, not a const, so it can be reassigned at runtime; it starts as PC.
    /// </summary>
    public static EPlatform DefaultPlatform = EPlatform.PC;

    public static class GameOptions
    {
        /// <summary>
        /// Names of the master audio categories for sound effects and music.
        /// </summary>
        public const string AudioCategorySFX = "SFX_Master";
        public const string AudioCategoryMusic = "Music_Master";
    }

    public static class Localization
    {
        public const float SpriteFontSize = 13.3f;

        public const string kFontTerm = "LOC_FONT";

        /// <summary>
        /// Keyed by the LanguageLocI2 names, not by Steam or Switch codes. Indexing with a language
        /// that has no entry throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> LanguageLabelTerms = new() {
            { LanguageLocI2.English, "UI/Options/Language/English"},
            { LanguageLocI2.French, "UI/Options/Language/French" },
            { LanguageLocI2.German, "UI/Options/Language/German" },
            { LanguageLocI2.Spanish, "UI/Options/Language/Spanish" },
            { LanguageLocI2.Japanese, "UI/Options/Language/Japanese" },
            { LanguageLocI2.Chinese, "UI/Options/Language/Chinese" },
            { LanguageLocI2.Ukrainian, "UI/Options/Language/Ukrainian" },
            { LanguageLocI2.Turkish, "UI/Options/Language/Turkish" },
            { LanguageLocI2.BrazilianPortuguese, "UI/Options/Language/BrazilianPortuguese" },
        };

        /// <summary>
        /// Covers three FullScreenMode values; MaximizedWindow has no label term.
        /// </summary>
        public static readonly Dictionary<FullScreenMode, string> FullcreenModeLabelTerms = new()
        {
            { FullScreenMode.ExclusiveFullScreen , "UI/Options/WindowMode/ExclusiveFullScreen" },
            { FullScreenMode.FullScreenWindow , "UI/Options/WindowMode/FullScreenWindow" },
            { FullScreenMode.Windowed, "UI/Options/WindowMode/Windowed"}
        };

        /// <summary>
        /// Language names used as keys in LanguageLabelTerms. The Spanish and Chinese names carry a
        /// regional qualifier, so they must match exactly.
        /// </summary>
        public static class LanguageLocI2
        {
            public const string English = "English";
            public const string Spanish = "Spanish (Latin Americas)";
            public const string German = "German";
            public const string French = "French";
            public const string Japanese = "Japanese";
            public const string Chinese = "Chinese (Simplified)";
            public const string Ukrainian = "Ukrainian";
            public const string Turkish = "Turkish";
            public const string BrazilianPortuguese = "Brazilian Portuguese";
        }

        /// <summary>
        /// Steam language codes for the same nine languages; Spanish maps to the Latin American
        /// code.
        /// </summary>
        public static class SteamLanguages
        {
            public const string English = "english";
            public const string SpanishLatAm = "latam";
            public const string German = "german";
            public const string French = "french";
            public const string Japanese = "japanese";
            public const string ChineseSimplified = "schinese";
            public const string Ukrainian = "ukrainian";
            public const string Turkish = "turkish";
            public const string BrazilianPortuguese = "brazilian";
        }
        
        /// <summary>
        /// Only seven Switch codes: there is no entry for Ukrainian or Turkish.
        /// </summary>
        public static class SwitchLanguages
        {
            public const string English = "en";
            public const string Spanish = "es";
            public const string German = "de";
            public const string French = "fr";
            public const string Japanese = "ja";
            public const string Chinese = "zh";
            public const string BrazilianPortuguese = "pt";
        }

        // this is for BOSS names, so when add new boss - add them to this property
        public static readonly Dictionary<EBossNames, string> BossNamesTerms = new ()
        {
            { EBossNames.Chokran, "UI/BossHealthbars/Chokran"},
            { EBossNames.Infant, "UI/BossHealthbars/Infant" },
            { EBossNames.Wanda, "UI/BossHealthbars/Wanda" },
            { EBossNames.Laios, "UI/BossHealthbars/Laios" },
            { EBossNames.RedIrma1, "UI/BossHealthbars/RedIrma1" },
            { EBossNames.RedIrma2, "UI/BossHealthbars/RedIrma2" },
            { EBossNames.SculptorFirstOne, "UI/BossHealthbars/SculptorFirstOne" },
            { EBossNames.SculptorHimself, "UI/BossHealthbars/SculptorHimself" },
        };

        /// <summary>
        /// Gland has separate singular and plural terms, so callers choose by count; bone powder
        /// has a single term. ECurrencyTermType is a separate enum from Progression.ECurrencyType.
        /// </summary>
        public static readonly Dictionary<ECurrencyTermType, string> CurrencyTerms = new()
        {
            // bone powder
            { ECurrencyTermType.BonePowder, "Currency/BonePowder"},
            { ECurrencyTermType.GlandSingular, "Currency/GlandSingular"},
            { ECurrencyTermType.GlandPlural, "Currency/GlandPlural"},
        };

        /// <summary>
        /// One term per EShopNames value; all three are present.
        /// </summary>
        public static readonly Dictionary<EShopNames, string> ShopNameTerms = new()
        {
            { EShopNames.TheFirstOne, "ShopNames/TheFirstOne"},
            { EShopNames.Vladislava, "ShopNames/Vladislava"},
            { EShopNames.Karina, "ShopNames/Karina"},
        };

        // make sure to add all new NPC to this
        public static readonly Dictionary<ENpcNames, string> NpcNameTerms = new() {
            { ENpcNames.None, "" },
            { ENpcNames.Doppelganger, "NPCNames/Doppelganger" },
            { ENpcNames.Adelinka, "NPCNames/Adelinka" },
            { ENpcNames.Chokran, "NPCNames/Chokran" },
            { ENpcNames.Etalag, "NPCNames/Etalag" },
            { ENpcNames.Gargoyle, "NPCNames/Gargoyle" },
            { ENpcNames.Horpyna, "NPCNames/Horpyna" },
            { ENpcNames.Ion, "NPCNames/Ion" },
            { ENpcNames.Karina, "NPCNames/Karina" },
            { ENpcNames.KingDrahan, "NPCNames/KingDrahan" },
            { ENpcNames.Yadwiga, "NPCNames/Yadwiga" },
            { ENpcNames.TheFirstOne, "NPCNames/TheFirstOne" },
            { ENpcNames.RedIrma, "NPCNames/RedIrma" },
            { ENpcNames.Yarema, "NPCNames/Yarema" },
            { ENpcNames.Vladislava, "NPCNames/Vladislava" },
            { ENpcNames.Wanda, "NPCNames/Wanda" },
            { ENpcNames.Sculptor, "NPCNames/Sculptor" },
            { ENpcNames.Laios, "NPCNames/Laios" },
            { ENpcNames.GreyIrma, "NPCNames/GreyIrma" },
            { ENpcNames.Incognoto, "NPCNames/Incognito" },
            { ENpcNames.Gargoyle_1, "NPCNames/Gargoyle_1" },
            { ENpcNames.Gargoyle_2, "NPCNames/Gargoyle_2" },
            { ENpcNames.StrayClayborn, "NPCNames/StrayClayborn" },
            { ENpcNames.TheHead, "NPCNames/TheHead" },
            { ENpcNames.KindSister, "NPCNames/KindSister" },
        };

        // NEEDS TO MATCH "NAMES_"!!!!
        [System.Serializable]
        public enum ENpcNames
        {
            /// <summary>
            /// None is pinned to 0 and the rest number on from there, Doppelganger 1 through
            /// KindSister 24. New names belong at the end so stored values keep their meaning. In
            /// NpcNameTerms, the member Incognoto maps to the term path spelled NPCNames/Incognito,
            /// and None maps to an empty string.
            /// </summary>
            None=0, Doppelganger, Adelinka, Chokran, Etalag, Gargoyle, Horpyna, Ion, Karina, KingDrahan, Yadwiga, TheFirstOne, RedIrma, Yarema,
            Vladislava, Wanda, Sculptor, Laios, GreyIrma, Incognoto, Gargoyle_1, Gargoyle_2, StrayClayborn, TheHead, KindSister
        }

        [System.Serializable]
        public enum EShopNames
        {
            /// <summary>
            /// Values 0 to 2; shares names with ENpcNames but is a separate enum.
            /// </summary>
            TheFirstOne,
            Vladislava,
            Karina
        }

        public enum ECurrencyTermType
        {
            BonePowder,
            GlandSingular,
            GlandPlural
        }
    }

    public static class PlayerRelated
    {
        /// <summary>
        /// Matches the seven EPlayerWeaponType members after None, Whirlwind through Scimitars.
        /// </summary>
        public const int WeaponTypesCount = 7;
        public const int WeaponMaxTier = 4;
        /// <summary>
        /// Spell, weapon and amulet loadouts each hold three entries.
        /// </summary>
        public const int SpellSlotsCount = 3;
        public const int WeaponSlotsCount = 3;
        public const int AmuletSlotsCount = 3;

        /// <summary>
        /// Zero cooldown between buildup applications.
        /// </summary>
        public const float BuildupApplyCooldown = 0f;

        /// <summary>
        /// The same offset in 2D and 3D forms, so the two must be changed together.
        /// </summary>
        public static readonly Vector2 SavePointTeleportOffset = new Vector2(0.18f, 0);
        public static readonly Vector3 SavePointTeleportOffsetV3 = new Vector3(0.18f, 0, 0);

        [System.Serializable]
        public enum EPlayerAction
        {
            /// <summary>
            /// None is 0, the default for an unassigned action.
            /// </summary>
            None,
            Run,
            Jump,
            AttackChain,
            AttackSpecial,
            AttackCharged,
            Airdrop,
            JumpDownPlatform,
            Wallslide,
            Heal,
            Dash,
            SpellCast,
            ParryAny,
            ParryCounterattack,
            GrabLadder,
            ReleaseLadder,
            JumpUpPlatform,
        }

        /// <summary>
        /// Determines the clone to swap to
        /// </summary>
        [System.Serializable]
        public enum ECloneInstanceIndex
        {
            /// <summary>
            /// Original is -1, so Clone0 to Clone2 map to 0 to 2 and can index a three-element
            /// array, while Original falls outside that range.
            /// </summary>
            Original=-1,
            Clone0=0, Clone1, Clone2
        }

        [System.Serializable]
        public enum EPlayerWeaponType
        {
            // No weapon / unarmed
            None,

            // White like fishing shino or whatever
            Whirlwind,

            // Red cross shape something with a grabbing hook
            Spear,

            // Blue UwU red hammer aka shiny hammy
            Hammer,

            // Spinning painful wheel
            Painwheel,

            // stabby thingy
            Harpoon,

            // fingerz
            Gauntlet,
            
            // i'm melting boy
            Scimitars,
        }
    }

    public static class Scenes
    {
        /// <summary>
        /// About three stream ticks per second.
        /// </summary>
        public const float StreamTickInterval = .333f;

        /// <summary>
        /// Scene name for UI scene. Can still exist out of sync with build!
        /// </summary>
        public const string UI = "ScreenUI";

        /// <summary>
        /// Base interval for unit spawn ticks; UnitSpawnTickIntervalAddRandom holds the random part
        /// that goes with it.
        /// </summary>
        public const float UnitSpawnTickInterval = 0.4f;
        public const float UnitSpawnTickIntervalAddRandom = 0.2f;
        
        /// <summary>
        /// Identifier string for the hub's evil clone spawner.
        /// </summary>
        public const string EvilCloneSpawnerHubGUID = "evilCloneSpawn_Hub";
    }

    /// <summary>
    /// Indexes into CutsceneManager's list of cutscene scene names, passed to RunCutscene.
    /// </summary>
    public static class ECutscenes
    {
        /// <summary>
        /// Index 1 selects the outro entry.
        /// </summary>
        public const int Outro = 1;
    }

    public static class Physics
    {
        /// <summary>
        /// Same six level layers as LevelCollisionsContactFilter; the only difference is that
        /// trigger colliders are included. ContactFilter2D is a struct, so reading this field
        /// yields a copy.
        /// </summary>
        public static ContactFilter2D LevelCollisionsWTriggersContactFilter = new ContactFilter2D()
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new string[]
                {LayerNames.Ground, LayerNames.GroundJumpable, LayerNames.Obstacles, LayerNames.GroundMovableJumpable, LayerNames.GroundMovable, LayerNames.GroundJumpableTimed }),
            useTriggers = true,
        };

        public static ContactFilter2D LevelCollisionsContactFilter = new ContactFilter2D()
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new string[]
                {LayerNames.Ground, LayerNames.GroundJumpable, LayerNames.Obstacles, LayerNames.GroundMovableJumpable, LayerNames.GroundMovable, LayerNames.GroundJumpableTimed }),
            useTriggers = false,
        };

        /// <summary>
        /// Only the three jumpable ground layers; plain Ground is excluded.
        /// </summary>
        public static ContactFilter2D PlatformGrabContactFilter = new ContactFilter2D()
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new string[]
                {LayerNames.GroundJumpable, LayerNames.GroundMovableJumpable, LayerNames.GroundJumpableTimed}),
            useTriggers = false,
        };


        /// <summary>
        /// Ground only; ChainUnitJumper raycasts with this filter, so only Ground colliders block a
        /// chain jump.
        /// </summary>
        public static ContactFilter2D LevelCollisionsOnlyGroundContactFilter = new ContactFilter2D()
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new string[]
                {LayerNames.Ground}),
            useTriggers = false,
        };

        /// <summary>
        /// Ground and GroundJumpable only, leaving out the timed and movable layers.
        /// </summary>
        public static ContactFilter2D LevelCollisionNonMovableContactFilter = new ContactFilter2D()
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new string[]
                {LayerNames.Ground, LayerNames.GroundJumpable}),
            useTriggers = false,
        };

        /// <summary>
        /// Only the movable jumpable layer.
        /// </summary>
        public static ContactFilter2D LevelCollisionMovableJumpableOnlyContactFilter= new ContactFilter2D()
        {
            useLayerMask = true,
            layerMask = LayerMask.GetMask(new string[]
                {LayerNames.GroundMovableJumpable}),
            useTriggers = false,
        };

        /// <summary>
        /// Shared result buffer of ten hits for non-allocating queries. Each query overwrites it,
        /// so results must be read before the next query; a query reports at most ten hits.
        /// </summary>
        public static RaycastHit2D[] RaycastHit2DPool = new RaycastHit2D[10];

        public static class LayerNames
        {
            /// <summary>
            /// Must match the layer names in the project settings exactly, or the masks and indices
            /// below leave those layers out.
            /// </summary>
            public const string Ground = "Ground";
            public const string GroundMovable = "GroundMovable";
            public const string GroundMovableJumpable = "GroundMovableJumpable";
            public const string GroundJumpable = "GroundJumpable";
            public const string GroundJumpableTimed = "GroundJumpableTimed";
            public const string Obstacles = "Obstacles";
            public const string Player = "Player";
            public const string PlayerTriggers = "PlayerTriggers";
            public const string PlayerTriggerLedges = "PlayerTriggerLedges";
            public const string UnitsGeneric= "UnitsGeneric";
            public const string Enemy = "Enemy";
            public const string HealthSystem = "HealthSystem";
        }

        /// <summary>
        /// The five ground layers from the level filters, without Obstacles.
        /// </summary>
        public static LayerMask UnitOnGroundCheckLayerMask = LayerMask.GetMask(new string[]
            {LayerNames.Ground, LayerNames.GroundJumpable, LayerNames.GroundMovableJumpable, LayerNames.GroundMovable, LayerNames.GroundJumpableTimed });

        /// <summary>
        /// Includes the timed jumpable layer alongside GroundJumpable.
        /// </summary>
        public static LayerMask GroundJumpableLayerMask = LayerMask.GetMask(new string[]
            {LayerNames.GroundJumpable, LayerNames.GroundJumpableTimed });

        public static LayerMask GroundMovableJumpableLayerMask = LayerMask.GetMask(new string[]
            {LayerNames.GroundMovableJumpable });

        /// <summary>
        /// NameToLayer returns -1 when a layer name does not exist.
        /// </summary>
        public static int GroundJumpableLayer = LayerMask.NameToLayer(LayerNames.GroundJumpable);
        public static int GroundJumpableTimedLayer = LayerMask.NameToLayer(LayerNames.GroundJumpableTimed);
        public static int GroundMovableLayer = LayerMask.NameToLayer(LayerNames.GroundMovable);
        public static int GroundMovableJumpableLayer = LayerMask.NameToLayer(LayerNames.GroundMovableJumpable);


        public static int PlayerLayer = LayerMask.NameToLayer(LayerNames.Player);
        public static int PlayerTriggerLedgesLayer = LayerMask.NameToLayer(LayerNames.PlayerTriggerLedges);
        public static int EnemyLayer = LayerMask.NameToLayer(LayerNames.Enemy);
        public static int HealthSystemLayer = LayerMask.NameToLayer(LayerNames.HealthSystem);
        
        // Fall-through-platform
        // How long to wait after touching platform from the top to start ignoring collisions
        public const float PlatformDisableDelay = 0.5f;

        /// <summary>
        /// Speed used for ladder climbing.
        /// </summary>
        public const float LadderClimbSpeed = 0.9f;

        // For flash spikes and water
        public const float DamagingTriggerRepeatInterval = 1f;
    }

    public static class Progression
    {
        /// <summary>
        /// Caps on upgrades: health 8, mana 6 and damage 4.
        /// </summary>
        public const int MaxUpgradesHealth = 8;
        public const int MaxUpgradesMana = 6;
        public const int MaxUpgradesDamage = 4;

        [System.Serializable]
        public enum EPlayerUpgradeTypes
        {
            Damage, Health, Mana
        }

        [System.Serializable]
        public enum ECurrencyType
        {
            /// <summary>
            /// Two currencies; localization uses ECurrencyTermType instead, because gland needs
            /// singular and plural terms.
            /// </summary>
            BonePowder,
            Gland
        }

        [SerializeField]
        public enum EShopItemExchangeType
        {
            /// <summary>
            /// Buy and sell directions of a shop exchange.
            /// </summary>
            Buy,
            Sell
        }
    }

    public static class Animations
    {
        public const float StepUpTileDuration = 0.4f;
        public const float PlatformUpDuration = 0.31f;
        public const float PlatformDownDuration = 0.25f;
        public const float LedgeGrabDuration = 0.1f;
        public const float LadderUpDuration = 0.863f; // 2.588f, 3frames
        public const float LadderOffsetX = 0.06f;

        public static class AnimatorProperties
        {
            /// <summary>
            /// Animator parameter names, which must match the controller's parameters exactly,
            /// including the lowercase first letter.
            /// </summary>
            public const string DoAttack1 = "doAttack1";
            public const string DoAttack2 = "doAttack2";
            public const string DoCombo1 = "doCombo1";
            public const string DoCombo2 = "doCombo2";

            public const string DoAttack1Charged = "doAttack1Charged";
            public const string DoAttack2Charged = "doAttack2Charged";

            public const string DoHeal = "doHeal";

            public const string DoParryRegular = "doParryRegular";
            public const string DoParryRepost = "doParryRepost";
            public const string DoParryCounter = "doParryCounter";

            public const string SpecialTier = "SpecialTier";
            /// <summary>
            /// One special-attack trigger for each of the seven weapon types after None.
            /// </summary>
            public const string DoSpecialWhirlwind = "doSpecialWhirlwind";
            public const string DoSpecialSpear = "doSpecialSpear";
            public const string DoSpecialHammer = "doSpecialHammer";
            public const string DoSpecialPainwheel = "doSpecialPainwheel";
            public const string DoSpecialHarpoon = "doSpecialHarpoon";
            public const string DoSpecialGauntlet = "doSpecialGauntlet";
            public const string DoSpecialScimitars = "doSpecialScimitars";
        }
    }

    public static class AI
    {
        /// <summary>
        /// Time value for enemies disappearing.
        /// </summary>
        public const float EnemyDissapearTime = 10f;

        /// <summary>
        /// Distance within which a move target counts as reached.
        /// </summary>
        public const float MoveTargetProximityRange = .1f;
        public const float MoveCheckShallowFallDepth = 1.2f;

        /// <summary>
        /// Threshold for the enraged state.
        /// </summary>
        public const float EnragedThreshold = .75f;
    }

    public static class UI
    {
        /// <summary>
        /// Interval between accepted dialogue inputs.
        /// </summary>
        public const float DialogueAcceptInterval = 0.2f;

        public const float GenericFadeInDuration = 1f;
        public const float GenericFadeWaitDuration = 1f;
        public const float GenericFadeOutDuration = 1f;

        public const float TeleportFadeOutDuration = 1f;

        /// <summary>
        /// The duration in seconds during which player's input should be temporarily locked after moving with analog stick/WASD
        /// </summary>
        public const float InputLockTimeGeneric = .5f;

        /// <summary>
        /// At most five custom marks on the map.
        /// </summary>
        public const int MaxMapCustomMarks = 5;
    }

    public static class Editor
    {
        public static class NodeEditor
        {
            /// <summary>
            /// Size and starting-node colour for the node editor.
            /// </summary>
            public static readonly Vector2 LinkButtonSize = new Vector2(20, 20);

            public static readonly Color NodeStartingColor = new Color(1, 0.8f, 0.4f);
        }
    }

    public enum EBossNames
    {
        /// <summary>
        /// Values 0 to 7, each with an entry in BossNamesTerms (eight entries), so a lookup by any
        /// member succeeds.
        /// </summary>
        Chokran,
        Infant,
        Wanda,
        Laios,
        RedIrma1,
        RedIrma2,
        SculptorFirstOne,
        SculptorHimself
    }

    public enum EDirection2D
    {
        /// <summary>
        /// None is 0, the default value.
        /// </summary>
        None,

        Left,
        Right,
        Up,
        Down
    }

    public static class Input
    {
        /// <summary>
        /// Input names for UI navigation axes.
        /// </summary>
        public const string UI_Horizontal = "UIHorizontal";
        public const string UI_Vertical = "UIVertical";

        /// <summary>
        /// Time in seconds during which buttons outside of chain attacks will still apply before 
        /// </summary>
        public const float MaxInputDelayShortAttacks = .35f;

        /// <summary>
        /// Same 0.35 value as the short-attack delay.
        /// </summary>
        public const float InputDelayChargedAttacks = .35f;

        public const float InputDelayLongDash = .35f;

        /// <summary>
        /// File name under which custom input bindings are stored.
        /// </summary>
        public const string CustomInputsFileName = "CustomInputs";

        /// <summary>
        /// Part names for composite input bindings; CameraVertical defines only its Negative part.
        /// </summary>
        public static class CompositeBindings
        {
            public static class MoveVertical
            {
                public const string Positive = "Positive";
                public const string Negative = "Negative";
            }

            public static class MoveHorizontal
            {
                public const string Positive = "Positive";
                public const string Negative = "Negative";
            }

            public static class CameraVertical
            {
                public const string Negative = "Negative";
            }
        }
    }
}
