/*
 * Runs a staged tutorial whose current stage lives in the active save's world data, so progress
 * persists with the save. Public trigger methods move the stage forward through SetStage, which
 * writes the save and then raises OnTutorialStageChanged. The boolean properties turn the stage
 * into gates for UI and gameplay by comparing enum values, so they depend on the declaration order
 * of ETutorialStage. Item-pickup and player-death handlers show the spell, graves and moonhunger
 * popups. Start restores these subscriptions from the loaded save.
 */
using System.Collections;
using MoonscarsUI;
using SaveSystem;
using UnityEngine;

public class TutorialController : Singleton<TutorialController>
{
    [SerializeField] private PlayerItemSpell _burstSpell;
    [SerializeField, GlobalFlag] private string _postHubPlatformID;
    /// <summary>
    /// Handle of the running bravery wait; while it is non-null, QueueBraveryTutorial ignores
    /// further calls.
    /// </summary>
    private Coroutine _waitingBraveryOpportunity;

    public event System.Action<WorldData.ETutorialStage> OnTutorialStageChanged;
    public WorldData.ETutorialStage CurrentStage => SavesHandler.ActiveSave.WorldData.TutorialStage;
    /// <summary>
    /// Uses "&gt;=", so this is true from WaitForBravery onward, including every stage declared
    /// after it in the enum.
    /// </summary>
    public bool CurrencyGlandsVisible => CurrentStage >= WorldData.ETutorialStage.WaitForBravery;
    /// <summary>
    /// Strictly after SpellUse, so it is still false while the player is in the SpellUse stage.
    /// </summary>
    public bool BraverySystemActive => CurrentStage > WorldData.ETutorialStage.SpellUse;
    public bool CloseCharacterMenuRestricted => CurrentStage == WorldData.ETutorialStage.SpellLearning;
    public bool SkillTreeBurstGlowing => CurrentStage == WorldData.ETutorialStage.SpellLearning;
    
    /// <summary>
    /// True for Start and SpellLearning, and for any stage declared before them.
    /// </summary>
    public bool MagicDestructableAvailable => CurrentStage <= WorldData.ETutorialStage.SpellLearning;
    public bool MagicDestructableShowPopup => CurrentStage == WorldData.ETutorialStage.SpellUse;

    /// <summary>
    /// Stays true until the save records at least one doppelganger creation.
    /// </summary>
    public bool SavePointShouldShowFirstSacrificePopup => SavesHandler.ActiveSave.WorldData.DoppelgangerCreationCount == 0;
    public bool InventoryFirstTimeOpened
    {
        get => SavesHandler.ActiveSave.WorldData.TutorialInventoryFirstTimeOpened;
        set => SavesHandler.ActiveSave.WorldData.TutorialInventoryFirstTimeOpened = value;
    }

    /// <summary>
    /// Acts only in the Start stage, so repeated save-point use cannot subscribe OnItemAcquired
    /// twice or move a later stage back.
    /// </summary>
    public void SavePointSpellLearnUsed()
    {
        if(CurrentStage != WorldData.ETutorialStage.Start)
            return;
        
        SetStage(WorldData.ETutorialStage.SpellLearning);
        PlayerInventory.OnItemPicked += OnItemAcquired;
    }
    /// <summary>
    /// Sets WaitForBravery whatever the current stage is, with no check.
    /// </summary>
    public void SpellDestructableDestroyed() => SetStage(WorldData.ETutorialStage.WaitForBravery);

    public void QueueBraveryTutorial(PlayerController player)
    {
        if(_waitingBraveryOpportunity != null)
            return;
        
        _waitingBraveryOpportunity = StartCoroutine(CWaitForBraveryTutorial(player));
    }

    public void TriggeredSavePointToHub() => SetStage(WorldData.ETutorialStage.HubInside);
    /// <summary>
    /// Sets the stage first, then sets the serialized global flag to 1 in the active save.
    /// </summary>
    public void TriggeredSavePointFromHub()
    {
        SetStage(WorldData.ETutorialStage.END);
        SavesHandler.ActiveSave.GlobalFlags.SetFlag(_postHubPlatformID, 1);
    }
    
    /// <summary>
    /// The save is written before the event is raised, so handlers that read CurrentStage already
    /// see newStage.
    /// </summary>
    private void SetStage(WorldData.ETutorialStage newStage)
    {
        var activeSave = SavesHandler.ActiveSave;
        activeSave.WorldData.TutorialStage = newStage;
        OnTutorialStageChanged?.Invoke(newStage);
    }


    private IEnumerator CSpellBurstAcquired()
    {
        yield return null; // Wait for inventory to auto equip spell
        ScreenUIController.Instance.TutorialUIController.ShowPopupSpellLearned();
    }

    /// <summary>
    /// Polls every 0.5 s with a do-while, so there is at least one wait even when nothing is
    /// engaged; it then waits 1 s more. For example, if combat ends at 1.2 s, the loop exits at the
    /// 1.5 s check and the stage becomes HubStart at 2.5 s. The handle is cleared only in the death
    /// branch, so after a completed wait later QueueBraveryTutorial calls return early.
    /// </summary>
    private IEnumerator CWaitForBraveryTutorial(PlayerController player)
    {
        UnitsHandler unitsHandler = UnitsHandler.Instance;
        do
        {
            yield return new WaitForSeconds(0.5f);
            if (player.IsDead)
            {
                // Stops this coroutine through its stored handle and clears the handle so a new
                // wait can be queued.
                StopCoroutine(_waitingBraveryOpportunity);
                _waitingBraveryOpportunity = null;
            }
        } while (unitsHandler.EngagedUnits > 0);

        yield return new WaitForSeconds(1);
        
        SetStage(WorldData.ETutorialStage.HubStart);
        ScreenUIController.Instance.Tutorial_ShowBraveryBar();
    }

    /// <summary>
    /// The save flag is set only after the 4 s delay, together with the popup.
    /// </summary>
    private IEnumerator CWaitShowGraves()
    {
        yield return new WaitForSeconds(4.0f);
        
        SavesHandler.ActiveSave.PlayerData.TutorialGravesShowed = true;
        ScreenUIController.Instance.TutorialUIController.ShowPopupGraves();
    }
    private IEnumerator CWaitShowMoonhunger()
    {
        yield return new WaitForSeconds(4.0f);
        
        SavesHandler.ActiveSave.PlayerData.TutorialMoonhungerShowed = true;
        ScreenUIController.Instance.TutorialUIController.ShowPopupMoonhunger();
    }
    
    public void OnCloningMachineUsed() => SetStage(WorldData.ETutorialStage.HubCloneCreated);


    #region Tutorial Events

    /// <summary>
    /// Matches by reference against the serialized burst spell. It unsubscribes on the first match
    /// so later pickups are ignored, equips the spell into slot 0, moves to SpellUse and starts the
    /// delayed popup.
    /// </summary>
    private void OnItemAcquired(PlayerItemBaseSO item)
    {
        if(item != _burstSpell)
            return;

        PlayerInventory.OnItemPicked -= OnItemAcquired;
        
        PlayerInventory.EquipSpell(item as PlayerItemSpell, 0);
        SetStage(WorldData.ETutorialStage.SpellUse);
        
        StartCoroutine(CSpellBurstAcquired());
    }

    /// <summary>
    /// While the graves popup is unshown, each death starts it after 4 s. After that, the
    /// moonhunger popup needs the cloning machine used at least once, the scene's first-moonhunger
    /// flags validated, and a bravery level at or above the configured threshold. The handler
    /// unsubscribes itself once the other popup is already recorded as shown.
    /// </summary>
    private void OnPlayerDeath(UnitController unit)
    {
        var activeSave = SavesHandler.ActiveSave;
        if(!activeSave.PlayerData.TutorialGravesShowed)
        {
            if (activeSave.PlayerData.TutorialMoonhungerShowed)
            {
                // Moonhunger already showed, unsubscribe from event
                SceneController.Instance.OnPlayerDeathCallback -= OnPlayerDeath;
            }
            
            StartCoroutine(CWaitShowGraves());
            return;
        }
        
        if (activeSave.WorldData.CloneMachineUsedCount > 0 && 
            SceneController.Instance.GetFlagsForFirstMoonhungerValidated() && 
            activeSave.BraveryData.BraveryLevel >= AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerBraveryLevelRequired)
        {
            // Graves already showed, unsubscribe from event
            if(activeSave.PlayerData.TutorialGravesShowed)
                SceneController.Instance.OnPlayerDeathCallback -= OnPlayerDeath;
            
            StartCoroutine(CWaitShowMoonhunger());
        }
    }
    
    #endregion
    

    #region MonoBehaviour

    private void Awake()
    {
        RegisterSingleton(this);
    }

    /// <summary>
    /// Restores subscriptions for a loaded save. The death handler is added while either popup is
    /// unshown, and the pickup handler is added if the save stopped in SpellLearning before the
    /// spell was picked up.
    /// </summary>
    private void Start()
    {
        var activeSave = SavesHandler.ActiveSave;
        if(!activeSave.PlayerData.TutorialMoonhungerShowed || !activeSave.PlayerData.TutorialGravesShowed)
            SceneController.Instance.OnPlayerDeathCallback += OnPlayerDeath;
        if(CurrentStage == WorldData.ETutorialStage.SpellLearning)
            PlayerInventory.OnItemPicked += OnItemAcquired;
    }

    /// <summary>
    /// Removing a handler that was never added does nothing for C# events, so both removals run
    /// without checks.
    /// </summary>
    private void OnDestroy()
    {
        SceneController.Instance.OnPlayerDeathCallback -= OnPlayerDeath;
        PlayerInventory.OnItemPicked -= OnItemAcquired;
    }
    
    #endregion
}
