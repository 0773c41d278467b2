/*
 * Lets the player choose one reinforcement type for the current save point; bone powder and ichor
 * cost glands, and gland costs gold. Init reads the point's current type and database entry, then
 * refreshes the buttons, the activated markers and the cost labels. Each hold-completed handler
 * rejects the type that is already active or a cost the player can't pay, then charges the player,
 * stores the new type in world data, reloads the bonuses and runs Init again. CurrentSavePointGUID
 * must be set before the panel is enabled, because OnEnable calls Init.
 */
using TMPro;
using UnityEngine;

namespace MoonscarsUI {
public class SavePointReinforcePanel : MonoBehaviour {
    [SerializeField] private ButtonExpanded _bonusButtonBP = default;
    [SerializeField] private ButtonExpanded _bonusButtonIchor = default;
    [SerializeField] private ButtonExpanded _bonusButtonGland = default;

    [SerializeField] private GameObject _activatedBP = default;
    [SerializeField] private GameObject _activatedIchor = default;
    [SerializeField] private GameObject _activatedGland = default;

    [SerializeField] private TextMeshProUGUI _costBP = default;
    [SerializeField] private TextMeshProUGUI _costIchor = default;
    [SerializeField] private TextMeshProUGUI _costGland = default;

    [SerializeField] private Color _costColorAble;
    [SerializeField] private Color _costColorUnable;

    [SerializeField] private UnityEngine.UI.Selectable _defaultSelectable = default;
    /// <summary>
    /// The reinforcement active at the current point; it is None until Init reads it.
    /// </summary>
    private SaveSystem.WorldData.EReinforcementType _currentType = SaveSystem.WorldData.EReinforcementType.None;

    
    public string CurrentSavePointGUID { get; set; }
    private const string k_costFormat = "UI/SavePointPanel/Reinforce/Cost";
    private const string k_costBpFormat = "UI/SavePointPanel/Reinforce/CostBP";
	
    /// <summary>
    /// The database entry for the current point; if the lookup fails, it keeps its previous value
    /// and only an error is logged.
    /// </summary>
    private SavePointsDatabaseSO.SavePointInfo _info;

    /// <summary>
    /// Runs on enable and again after each purchase, so the display follows the save data.
    /// </summary>
    private void Init() {
        _currentType = SaveSystem.SavesHandler.ActiveSave.WorldData.GetSavePointReinforcement(CurrentSavePointGUID);

        SavePointsDatabaseSO.SavePointInfo? saveInfo = AssetDatabaseSO.Instance.SavePointsDatabase.GetSavePointInfo(CurrentSavePointGUID);
        if (saveInfo.HasValue)
            _info = saveInfo.Value;
        else
            UnityEngine.Debug.LogError($"SavePointReinforcePanel::SetSavePointGUID() - couldn't find SavePointInfo with guid <{CurrentSavePointGUID}>");

        UpdateActivatedPanels();
    }

    /// <summary>
    /// The active type's button has holding disabled and shows its marker, and its cost label is
    /// hidden. The other two labels are coloured by whether the player can afford them; for
    /// example, an ichor cost of 4 with 3 glands gets _costColorUnable. The gland option is checked
    /// against gold and uses the CostBP text key.
    /// </summary>
    private void UpdateActivatedPanels() {
        _bonusButtonBP.SetHoldDisabled(_currentType == SaveSystem.WorldData.EReinforcementType.BonePowder);
        _bonusButtonIchor.SetHoldDisabled(_currentType == SaveSystem.WorldData.EReinforcementType.Ichor);
        _bonusButtonGland.SetHoldDisabled(_currentType == SaveSystem.WorldData.EReinforcementType.Gland);

        _activatedBP.SetActive(_currentType == SaveSystem.WorldData.EReinforcementType.BonePowder);
        _activatedIchor.SetActive(_currentType == SaveSystem.WorldData.EReinforcementType.Ichor);
        _activatedGland.SetActive(_currentType == SaveSystem.WorldData.EReinforcementType.Gland);

        _costBP.gameObject.SetActive(!_activatedBP.activeSelf);
        _costBP.text = string.Format(k_costFormat.ToLocalized(), _info.ReinforcementCostBP);
        _costBP.color = PlayerInventory.GlandsCurrent >= _info.ReinforcementCostBP ? _costColorAble : _costColorUnable;
        _costBP.SetLocalizedFont();

        _costIchor.gameObject.SetActive(!_activatedIchor.activeSelf);
        _costIchor.text = string.Format(k_costFormat.ToLocalized(), _info.ReinforcementCostIchor);
        _costIchor.color = PlayerInventory.GlandsCurrent >= _info.ReinforcementCostIchor ? _costColorAble : _costColorUnable;
        _costIchor.SetLocalizedFont();

        _costGland.gameObject.SetActive(!_activatedGland.activeSelf);
        _costGland.text = string.Format(k_costBpFormat.ToLocalized(), _info.ReinforcementCostGland);
        _costGland.color = PlayerInventory.GoldCurrent >= _info.ReinforcementCostGland ? _costColorAble : _costColorUnable;
        _costGland.SetLocalizedFont();
    }

    /// <summary>
    /// Ignores the hold when bone powder is already active or glands fall short; the other two
    /// handlers run the same checks with their own type, cost and currency.
    /// </summary>
    private void OnBonusSelectedBP() {
		
        if(_currentType == SaveSystem.WorldData.EReinforcementType.BonePowder) {
            return;
        }
        if(PlayerInventory.GlandsCurrent < _info.ReinforcementCostBP) {
            return;
        }
		
        OnUserPickedNewType(SaveSystem.WorldData.EReinforcementType.BonePowder, _info.ReinforcementCostBP, _info.GUID);
    }

    private void OnBonusSelectedDA() {
        if(_currentType == SaveSystem.WorldData.EReinforcementType.Ichor) {
            return;
        }
        if(PlayerInventory.GlandsCurrent < _info.ReinforcementCostIchor) {
            return;
        }
		
        OnUserPickedNewType(SaveSystem.WorldData.EReinforcementType.Ichor, _info.ReinforcementCostIchor, _info.GUID);
    }

    private void OnBonusSelectedGland() {
        if(_currentType == SaveSystem.WorldData.EReinforcementType.Gland) {
            return;
        }
        if(PlayerInventory.GoldCurrent < _info.ReinforcementCostGland) {
            return;
        }

        OnUserPickedNewType(SaveSystem.WorldData.EReinforcementType.Gland, _info.ReinforcementCostGland, _info.GUID);
    }

    /// <summary>
    /// Gold is removed for the Gland type and glands for every other type. The type is stored under
    /// CurrentSavePointGUID, while bonuses load with the passed GUID, which is _info.GUID.
    /// </summary>
    private void OnUserPickedNewType(SaveSystem.WorldData.EReinforcementType newType, int cost, string savePointGUID) {
        UnityEngine.Debug.Log("New reinforcement picked: " + newType);
        if(newType != SaveSystem.WorldData.EReinforcementType.Gland) {
            PlayerInventory.RemoveGland(cost);
        }
        else {
            PlayerInventory.RemoveGoldCurrentInstance(cost);
        }

        SaveSystem.SavesHandler.ActiveSave.WorldData.SetSavePointReinforcement(CurrentSavePointGUID, newType);
        PlayerInventory.LoadReinforcementBonuses(savePointGUID);

        // Reads the state again so that the buttons and labels show the new type and balance.
        Init();
    }

    /// <summary>
    /// Hooked in Awake and unhooked in OnDestroy, so the handlers stay attached while the panel is
    /// disabled.
    /// </summary>
    private void Awake() {
        _bonusButtonBP.OnHoldCompleted += OnBonusSelectedBP;
        _bonusButtonIchor.OnHoldCompleted += OnBonusSelectedDA;
        _bonusButtonGland.OnHoldCompleted += OnBonusSelectedGland;
    }
    private void OnDestroy() {
        _bonusButtonBP.OnHoldCompleted -= OnBonusSelectedBP;
        _bonusButtonIchor.OnHoldCompleted -= OnBonusSelectedDA;
        _bonusButtonGland.OnHoldCompleted -= OnBonusSelectedGland;
    }

    private void OnEnable() {
        Init();
    }
}
}
