/*
 * Holds one project-wide asset of prefab references and links to the other global settings assets,
 * reached through the static Instance property. The first access to Instance loads the asset named
 * AssetDatabase from a Resources folder and keeps it in a static field. Other code, such as the
 * shop data and save point code, reads prefabs and sub-databases straight off that instance. The
 * remaining fields are plain serialized references assigned in the editor.
 */
using System.Collections.Generic;
using ClockStone;
using MoonscarsUI;
using TMPro;
using UnityEngine;
using SaveSystem;

[CreateAssetMenu(fileName = "AssetDatabase", menuName = "Global SO/Global Asset Database")]
public class AssetDatabaseSO : ScriptableObject
{
    private static AssetDatabaseSO _instance;
    public static AssetDatabaseSO Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed asset as null. Resources.Load
            // returns null when nothing is found, so in that case the load is tried again on every
            // access.
            if(_instance == null) {
                _instance = Resources.Load<AssetDatabaseSO>("AssetDatabase");
            }
            return _instance;
        }
    }

    public PlayerController PlayerPrefab;
    public GameObject SparksPrefab;
    public DamageText DamageTextPrefab;
    public GoldDropText GoldDropTextPrefab;
    public SpriteRenderer[] EnemyBloodSplatterPrefabs;
    public CurrencyOrb CurrencyOrb;
    public CurrencyOrb CurrencyOrbDarkAether;
    public CurrencyOrb CurrencyOrbGland;
    public CurrencyDrop CurrencyDropBP;
    public CurrencyDrop CurrencyDropGland;
    public UnitHealthbar UnitHealthbar;
    public UnitHealthbar UnitHealthbarFriendly;

    /// <summary>
    /// Pairs a unit modifier with a healthbar indicator prefab; it is serializable so the
    /// BuildupInfoUI array can be filled in the inspector.
    /// </summary>
    [System.Serializable]
    public struct SpecialBuildupInfoUI
    {
        public UnitModifierBase Modifier;
        public HealthbarBuildupIndicator IndicatorUI;
    }
    public SpecialBuildupInfoUI[] BuildupInfoUI;
    public List<UnitModifierBase> BuildupsDamageAfterTime;

    public string DialogueSkipLineAudioId;
    public TextMeshProUGUI KeyHintNameText;

    public Transform AnticipRedFxPrefab;
    public Transform AnticipBlueFxPrefab;
    public PlayerItemBaseSO AmuletLeftover;

    [Space, Header("Other Databases")]
    public CameraSettingsSO CameraSettings;
    public GenericSettingsSO GenericSettings;
    public SceneDatabaseSO SceneDatabase;
    public SavePointsDatabaseSO SavePointsDatabase;
    public TileEditorSO TileEditor;
    public ItemListSO ItemList;
    public ShadingSettingsSO SceneShadingSettings;
    public CloningSystemSettingSO CloningSystemSettings;
    public EditorLinksSO EditorLinks;
    public SystemMessagesSO SystemMessages;
    public ShopSetupDatabaseSO ShopSetups;
    public FlagDictionarySO FlagDictionary;
    public AudioUIDictionarySO AudioUIDictionary;
    public KeysUISO KeysUI;
    public GamepadVibrationSO GamepadVibrations;
    public ScreenShakesDatabaseSO ScreenShakesDatabase;
    public AchievementSettingsSO AchievementSettings;
    public DialogueGruntsSO DialogueGrunts;
}
