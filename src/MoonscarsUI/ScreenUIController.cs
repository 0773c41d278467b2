/*
 * A scene singleton that holds the HUD and panel controllers and forwards show and hide calls to
 * them. It keeps two reference counts, one that blocks input and one that blocks menu opening; the
 * inventory and map key handlers check both, and also require a living player, before they open
 * the character screen. Awake registers the singleton, sets up the canvas and hides the panels.
 * Start subscribes to input and PlayStation activity events, and OnDestroy removes these
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace MoonscarsUI {
public class ScreenUIController : Singleton<ScreenUIController>
{ 
   [SerializeField] private Canvas _canvas = default;
   [SerializeField] private GraphicRaycaster _graphicRaycaster = default;
   [SerializeField] private UINoMouse _uiNoMouse = default;
   [SerializeField] private EventSystem _eventSystem = default;
   [SerializeField] private CanvasGroup _canvasGroup = default;
   
   [Space] // Panels
   [SerializeField] private BlackScreenController _blackScreenController = default;
   [SerializeField] private LetterBoxController _letterBoxController = default;
   [SerializeField] private ItemsHUDController _hudController = default;
   [SerializeField] private BraveryStatus _braveryStatus = default;
   [SerializeField] private CharacterMenuController _characterScreenController = default;
   [SerializeField] private NewItemPanel _newItemPanel = default;
   [SerializeField] private BossHealthbarController _bossHealthbarView = default;
   [SerializeField] private BossHealthbarController _bossHealthbar2View = default;
   [SerializeField] private GenericPopupWindow _genericPopupWindow = default;
   [SerializeField] private BraveryBonusPickPanel _braveryBonusPickPanel = default;
   [SerializeField] private SavePointPanel _savePointPanel = default;
   [SerializeField] private SystemMessageController _systemMessages = default;
   [SerializeField] private TutorialUIController _tutorialUIController = default;
   [SerializeField] private ShopController _shopController = default;
   [SerializeField] private AnnouncementsController _announcementsController = default;
   [SerializeField] private SpecialGenerationPanel _specialGeneration = default;
   [SerializeField] private PS4ActivityPanel _ps4ActivityPanel = default;
   
   
   /// <summary>
   /// Incremented by each retain and decremented by each release. Only moves between 0 and 1 change
   /// sendNavigationEvents; for example, two retains followed by one release leave the count at 1
   /// with navigation still off.
   /// </summary>
   private int _disableInputCount = 0;
   /// <summary>
   /// Read only through IsOpenMenuDisabled; unlike the input count, it does not change the event
   /// system.
   /// </summary>
   private int _disableOpenMenuCount = 0;
   private PlayStationActivityManager _playStationActivityManager;

   public BlackScreenController BlackScreenController => _blackScreenController;

   public LetterBoxController LetterBoxController => _letterBoxController;

   public SystemMessageController SystemMessageController => _systemMessages;

   public TutorialUIController TutorialUIController => _tutorialUIController;

   public ItemsHUDController HudController => _hudController;

   public bool CharacterScreenIsInSpellLearningMode => _characterScreenController.IsLearningSpellsMode;

   public bool IsInputDisabled => _disableInputCount > 0;
   public bool IsOpenMenuDisabled => _disableOpenMenuCount > 0;

   public bool DisabledMenuCall;

   /// <summary>
   /// The first retain turns off navigation events; later retains only add to the count.
   /// </summary>
   public void DisableInputRetain()
   {
      _disableInputCount++;
      if (_disableInputCount == 1)
      {
         _eventSystem.sendNavigationEvents = false;
      }
   }

   /// <summary>
   /// Must be paired with an earlier DisableInputRetain; navigation events resume only when the
   /// count is exactly zero again.
   /// </summary>
   public void DisableInputRelease()
   {
      _disableInputCount--;
      if (_disableInputCount == 0)
      {
         _eventSystem.sendNavigationEvents = true;
      }
   }

   /// <summary>
   /// Holds an input retain for duration seconds of real time, which Time.timeScale does not
   /// affect, or for one frame when duration is 0 or less, then releases it and invokes onComplete.
   /// </summary>
   public Coroutine DisableInputTemporarily(float duration, Action onComplete = null)
   {
      return StartCoroutine(CInputDisableTemporary(duration, onComplete));
   }

   public void DisableOpenMenuRetain()
   {
      _disableOpenMenuCount++;
   }

   public void DisableOpenMenuRelease()
   {
      _disableOpenMenuCount--;
   }

   public void ShowCharacterScreen(bool value)
   {
      if (value)
      {
         _characterScreenController.Show(false);
      }
      else
      {
         _characterScreenController.Hide(false);
      }
   }

   /// <summary>
   /// Sets spell-learning mode and hides the HUD. Outside the tutorial, OnLearnSpellsClosed is
   /// subscribed, so closing the character screen opens the save point panel with a null GUID; the
   /// tutorial path has no such follow-up.
   /// </summary>
   public void ShowCharacterScreenLearnSpells(bool isTutorial = false)
   {
      _characterScreenController.IsLearningSpellsMode = true;
      _hudController.HideForInventory(true);
      if (!isTutorial)
      {
         _characterScreenController.Show(false);
         _characterScreenController.OnCharacterScreenHidden += OnLearnSpellsClosed;
      }
      else
      {
         _characterScreenController.ShowAsTutorial();
      }
   }

   public void ShowNewItem(PlayerItemBaseSO item)
   {
      _newItemPanel.ShowItem(item);
   }

   public void ShowUnitHealthbar(UnitController unit, string label)
   {
      _bossHealthbarView.ShowForUnit(unit, label);
   }
   
   public void ShowUnitHealthbar(HealthEntity healthEntity, string label)
   {
      _bossHealthbarView.ShowForHealthEntity(healthEntity, label);
   }

   public void HideUnitHealthbar()
   {
      _bossHealthbarView.Hide(false);
   }
   
   public void ShowUnitHealthbar2(UnitController unit, string label)
   {
      _bossHealthbar2View.ShowForUnit(unit, label);
   }
   
   public void ShowUnitHealthbar2(HealthEntity healthEntity, string label)
   {
      _bossHealthbar2View.ShowForHealthEntity(healthEntity, label);
   }

   public void HideUnitHealthbar2()
   {
      _bossHealthbar2View.Hide(false);
   }

   public void ShowGenericPopupWindowYesNo(string header, string body, Action onOkCallback, Action onNoCallback)
   {
      _genericPopupWindow.ShowYesNo(header, body, onOkCallback, onNoCallback);
   }
   
   public void ShowGenericPopupWindowSimple(string header, string body, Action onOkCallback)
   {
      _genericPopupWindow.ShowSimple(header, body, onOkCallback);
   }

   public void ShowBraveryBonusPickPanel()
   {
      _braveryBonusPickPanel.Show(false);
   }

   public void ShowSavePointPanel(string currentSaveGUID)
   {
      _savePointPanel.Show(currentSaveGUID);
   }

   public void ShowShop(string shopID, Action onShopClosed = null)
   {
      _shopController.Show(shopID, onShopClosed);
   }

   public void Tutorial_ShowBraveryBar()
   {
      _braveryStatus.Show(false);
      _braveryStatus.ShowFirstTimeHint();
   }

   public void ShowAnnouncement(AnnouncementsController.EAnnouncementType type, params string[] parameters)
   {
      _announcementsController.ShowAnnouncement(type, parameters);
   }

   public void ShowSpecialGeneration()
   {
      _specialGeneration.Show(false);
   }
   
   public void FadeHUD(float targetAlpha, float duration, Action onComplete = null)
   {
      _hudController.Fade(targetAlpha, duration, onComplete);
   }

   public void ShakeManaBar(bool highlight)
   {
      _hudController.ShakeManaBar(highlight);
   }
   
   public void ShakeHealthBar()
   {
      _hudController.ShakeHealthBar();
   }

   private System.Collections.IEnumerator CInputDisableTemporary(float duration, Action onComplete)
   {
      // The release comes after the wait, so input stays disabled for the whole duration before
      // onComplete runs.
      DisableInputRetain();
      if (duration > 0)
      {
         yield return new WaitForSecondsRealtime(duration);
      }
      else
      {
         yield return null;
      }
      DisableInputRelease();

      onComplete?.Invoke();
   }

   private void OnLearnSpellsClosed()
   {
      // Unsubscribes itself first, so it runs once for each non-tutorial
      // ShowCharacterScreenLearnSpells call.
      _characterScreenController.OnCharacterScreenHidden -= OnLearnSpellsClosed;
      ShowSavePointPanel(null);
   }

   /// <summary>
   /// Acts only on key down, and only when input and menu opening are both enabled and a living
   /// player exists. Unspent bravery points open the bonus pick panel instead, and an already open
   /// character screen is left alone.
   /// </summary>
   private void OnToggleInventory(bool isKeyDown)
   {
      if(!isKeyDown)
      {
         return;
      }
      if (IsInputDisabled)
      {
         return;
      }
      if (IsOpenMenuDisabled)
      {
         return;
      }
      
      PlayerController player = Singleton<SceneController>.Instance.Player;
      if (player == null || player.IsDead)
      {
         return;
      }

      // If there are points left - hack - open bravery bonus screen
      if (SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryPointsLeftToUse > 0)
      {
         _braveryBonusPickPanel.Show(false);
         return;
      }
      
      if (!_characterScreenController.IsViewActive)
      {
         _characterScreenController.Show(false);
         _hudController.HideForInventory(true);
      }
   }

   /// <summary>
   /// Returns at once when game input is off; otherwise it logs an error and follows the inventory
   /// path without the key-down and open-menu checks.
   /// </summary>
   public void OnlyPause()
   {
      if (!PlayerInputFacade.Instance.GameInputEnabled) return;
      Debug.LogError("ONLYPAUSE() - PlayerInputFacade.Instance.GameInputEnabled is true ");
      
      if (IsInputDisabled)
      {
         return;
      }
      
      PlayerController player = Singleton<SceneController>.Instance.Player;
      if (player == null || player.IsDead)
      {
         return;
      }

      // If there are points left - hack - open bravery bonus screen
      if (SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryPointsLeftToUse > 0)
      {
         _braveryBonusPickPanel.Show(false);
         return;
      }
      
      if (!_characterScreenController.IsViewActive)
      {
         Debug.Log("Pause!");
         _characterScreenController.Show(false);
         _hudController.HideForInventory(true);
      }
   }

   /// <summary>
   /// Subscribed in Awake to the character screen's hidden event, so closing the screen by any
   /// route brings the HUD back.
   /// </summary>
   private void OnInventoryHidden()
   {
      _hudController.HideForInventory(false);
   }
   
   /// <summary>
   /// Uses the same gates as the inventory key but skips the bravery check; it opens the character
   /// screen on the Map category.
   /// </summary>
   private void OnToggleLevelMap(bool isKeyDown)
   {
      if (!isKeyDown)
      {
         return;
      }
      if (IsInputDisabled)
      {
         return;
      }
      if (IsOpenMenuDisabled)
      {
         return;
      }
      
      PlayerController player = Singleton<SceneController>.Instance.Player;
      if (player == null || player.IsDead)
      {
         return;
      }

      if (!_characterScreenController.IsViewActive)
      {
         _characterScreenController.Show(false);
         _characterScreenController.SetCategory(CharacterMenuController.ECategory.Map);
         _hudController.HideForInventory(true);
      }
   }

   /// <summary>
   /// If the panel is already active, it is hidden with Hide(true) before Show(false) is called, so
   /// each activity start shows it again.
   /// </summary>
   private void OnPs4ActivityStarted()
   {
      if (_ps4ActivityPanel.gameObject.activeInHierarchy)
      {
         _ps4ActivityPanel.Hide(true);
      }

      _ps4ActivityPanel.Show(false);
   }
   
   /// <summary>
   /// Turns pointer raycasts on this canvas on while the dev menu is toggled on and off when it is
   /// toggled off.
   /// </summary>
   private void TEMP_OnToggleDevMenu(bool active)
   {
      _graphicRaycaster.enabled = active;
   }
   
   /// <summary>
   /// Puts the canvas on the UI camera at plane distance 10 with sorting order 40, hides the
   /// character, new-item, bravery-pick and save point panels, and shows the bravery status only
   /// when playing as the original character with the bravery system active.
   /// </summary>
   private void Awake()
   {
      RegisterSingleton(this);
      
      _canvas.worldCamera = Singleton<CameraController>.Instance.CameraUI;
      _canvas.planeDistance = 10;
      _canvas.sortingOrder = 40;

      OnGUIController.OnDevMenuToggled += TEMP_OnToggleDevMenu;

      _characterScreenController.Hide(true);
      _characterScreenController.OnCharacterScreenHidden += OnInventoryHidden;
      _newItemPanel.Hide(true);
      _braveryBonusPickPanel.Hide(true);
      _savePointPanel.Hide(true);

      if (Singleton<SceneController>.Instance.PlayingAsOriginal &&
          Singleton<TutorialController>.Instance.BraverySystemActive)
      {
         _braveryStatus.Show(true);
      }
   }

   /// <summary>
   /// The PlayStation manager instance is stored so that OnDestroy unsubscribes from the same
   /// object it subscribed to.
   /// </summary>
   private void Start()
   {
      PlayerInputFacade.Instance.OnInventoryPressed += OnToggleInventory;
      PlayerInputFacade.Instance.OnOpenMapPressed += OnToggleLevelMap;

      _playStationActivityManager = PlayStationActivityManager.Instance;
      _playStationActivityManager.OnStarted += OnPs4ActivityStarted;
   }

   private void OnDestroy()
   {
      OnGUIController.OnDevMenuToggled -= TEMP_OnToggleDevMenu;

      _characterScreenController.OnCharacterScreenHidden -= OnInventoryHidden;

      PlayerInputFacade.Instance.OnInventoryPressed -= OnToggleInventory;
      PlayerInputFacade.Instance.OnOpenMapPressed -= OnToggleLevelMap;

      _playStationActivityManager.OnStarted -= OnPs4ActivityStarted;
   }
   
   /////////// DEV MENU
   [SerializeField] private TextMeshProUGUI _fpsCurrent = default;
   [SerializeField] private TextMeshProUGUI _fpsSmooth = default;

   private bool _DEBUG_hideUI = false;
   private DeveloperMenuData.DevButtonFunction _devFunction;
}
}
