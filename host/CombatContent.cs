using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// What hits, deaths and graves read: the asset database's damage number, crit sparks,
    /// currency streams and pieces, the ministun that stacked hits apply, and the world's grave
    /// keeper with its grave prefab, plus the world services a death reports to (slow motion,
    /// achievements, level streaming) where the root scene does not hold them yet.
    /// </summary>
    public static class CombatContent
    {
        /// <summary>The receiver layer of the player's hurt box (the game sets its layers in data).</summary>
        public const EDamageReceiverLayer PlayerLayer = (EDamageReceiverLayer)1;

        /// <summary>How long a ministun holds a unit.</summary>
        public const float MinistunDuration = 1f;

        public static void AddAssets(AssetDatabaseSO database)
        {
            if (database.DamageTextPrefab == null)
            {
                database.DamageTextPrefab = CreateDamageText();
            }
            if (database.SparksPrefab == null)
            {
                database.SparksPrefab = Engine.CreatePrefab("Sparks");
            }
            if (database.CurrencyDropBP == null)
            {
                database.CurrencyDropBP = CreateCurrencyDrop("CurrencyDropBP");
            }
            if (database.CurrencyDropGland == null)
            {
                database.CurrencyDropGland = CreateCurrencyDrop("CurrencyDropGland");
            }
            if (database.CurrencyOrb == null)
            {
                database.CurrencyOrb = CreateCurrencyOrb("CurrencyOrb", CurrencyOrb.EDropType.BonePowder);
            }
            if (database.CurrencyOrbGland == null)
            {
                database.CurrencyOrbGland = CreateCurrencyOrb("CurrencyOrbGland", CurrencyOrb.EDropType.Gland);
            }
            if (database.BuildupsDamageAfterTime == null)
            {
                database.BuildupsDamageAfterTime = new List<UnitModifierBase>();
            }
            if (database.AchievementSettings == null)
            {
                AchievementSettingsSO achievements = ScriptableObject.CreateInstance<AchievementSettingsSO>();
                achievements.name = "AchievementSettings";
                Engine.SetField(achievements, "_achievements", new List<AchievementBase>());
                database.AchievementSettings = achievements;
            }
            // The player's hurt box takes the hits aimed at the player's layer.
            DamageReceiver playerReceiver = database.PlayerPrefab.GetComponentInChildren<DamageReceiverPlayer>(true);
            if (playerReceiver != null && playerReceiver.MaskDamageType == 0)
            {
                playerReceiver.MaskDamageType = PlayerLayer;
            }
            MinistunSettings ministun = database.GenericSettings.MinistunSettings;
            if (ministun != null && ministun.MinistunModifier == null)
            {
                UnitModifierStun stun = ScriptableObject.CreateInstance<UnitModifierStun>();
                stun.name = "UnitModifier Ministun";
                stun.Flags = UnitModifierBase.EModifierFlags.NegativeEffect | UnitModifierBase.EModifierFlags.Timed | UnitModifierBase.EModifierFlags.NonStackable;
                stun.Duration = MinistunDuration;
                ministun.MinistunModifier = stun;
            }
        }

        /// <summary>
        /// The root scene's grave keeper, and the services that a death reports to when no other
        /// part of the scene has made them.
        /// </summary>
        public static void BuildRoot(Scene scene)
        {
            GameObject graves = new GameObject("PlayerGravesController");
            PlayerGravesController controller = graves.AddComponent<PlayerGravesController>();
            Engine.SetField(controller, "_gravePrefab", CreateGrave());

            AddIfMissing<SlowMoController>("SlowMoController");
            AddIfMissing<AchievementsManager>("AchievementsManager");
            AddIfMissing<SceneStreamerController>("SceneStreamerController");
        }

        private static void AddIfMissing<T>(string name) where T : Component
        {
            if (Object.FindObjectOfType<T>() == null)
            {
                new GameObject(name, typeof(T));
            }
        }

        /// <summary>
        /// The floating number: a world-space text that rises for a second.
        /// </summary>
        private static DamageText CreateDamageText()
        {
            GameObject prefab = Engine.CreatePrefab("DamageText");
            GameObject label = new GameObject("Text");
            label.transform.SetParent(prefab.transform, false);
            TextMeshPro text = label.AddComponent<TextMeshPro>();
            DamageText damageText = prefab.AddComponent<DamageText>();
            Engine.SetField(damageText, "_text", text);
            return damageText;
        }

        /// <summary>
        /// The stream of currency from a dead unit to the player: its end point and its particles,
        /// shown when the stream starts.
        /// </summary>
        private static CurrencyDrop CreateCurrencyDrop(string name)
        {
            GameObject prefab = Engine.CreatePrefab(name);
            GameObject end = new GameObject("EndingPos");
            end.transform.SetParent(prefab.transform, false);
            GameObject particles = new GameObject("Particles");
            particles.transform.SetParent(prefab.transform, false);
            ParticleSystem system = particles.AddComponent<ParticleSystem>();
            particles.SetActive(false);
            CurrencyDrop drop = prefab.AddComponent<CurrencyDrop>();
            Engine.SetField(drop, "_endingPos", end.transform);
            Engine.SetField(drop, "_particleSystem", system);
            return drop;
        }

        /// <summary>
        /// A single currency piece thrown out by a body: a ball that flies into the player.
        /// </summary>
        private static CurrencyOrb CreateCurrencyOrb(string name, CurrencyOrb.EDropType type)
        {
            GameObject prefab = Engine.CreatePrefab(name);
            prefab.layer = LayerMask.NameToLayer("Default");
            Rigidbody2D body = prefab.AddComponent<Rigidbody2D>();
            CircleCollider2D ball = prefab.AddComponent<CircleCollider2D>();
            CurrencyOrb orb = prefab.AddComponent<CurrencyOrb>();
            Engine.SetField(orb, "_rb", body);
            Engine.SetField(orb, "_collider", ball);
            Engine.SetField(orb, "_dropType", type);
            return orb;
        }

        /// <summary>
        /// A grave: the area the player stands in and holds use to take the currency back.
        /// </summary>
        private static PlayerGrave CreateGrave()
        {
            GameObject prefab = Engine.CreatePrefab("PlayerGrave");
            BoxCollider2D area = prefab.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            area.size = new Vector2(3f, 3f);
            area.offset = new Vector2(0f, 1f);
            PlayerTrigger trigger = prefab.AddComponent<PlayerTrigger>();
            PlayerGrave grave = prefab.AddComponent<PlayerGrave>();
            Engine.SetField(grave, "_trigger", trigger);
            Engine.SetField(grave, "_loopSoundID", "GraveLoop");
            Engine.SetField(grave, "_pickupSoundID", "GravePickup");
            return grave;
        }
    }
}
