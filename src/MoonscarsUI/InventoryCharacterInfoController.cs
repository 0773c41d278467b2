/*
 * Each time the panel is enabled, it fills in values from the active save: moonhunger state as a
 * localization term, gold, glands, bravery level, and one instantiated row per active bravery
 * bonus. On disable it destroys those rows, so every enable rebuilds them from current data
 * instead of adding to old ones.
 */
using I2.Loc;
using SaveSystem;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
	public class InventoryCharacterInfoController : MonoBehaviour
	{
		[SerializeField] private GameObject _panelGameObject;
		[Space]
		[SerializeField] private TextMeshProUGUI _goldValueText;
		[SerializeField] private TextMeshProUGUI _glandsValueText;
		[SerializeField] private Localize _moonhungerLevel;
		[SerializeField, TermsPopup] private string _moonhungerOnTerm;
		[SerializeField, TermsPopup] private string _moonhungerOffTerm;
		[SerializeField] private TextMeshProUGUI _braveryLevel;	
		[SerializeField] private InventoryCharacterInfoBraveryInfo _braveryInfoPrefab;
		private List<InventoryCharacterInfoBraveryInfo> _braveryInfos = new List<InventoryCharacterInfoBraveryInfo>();

		private void OnEnable()
		{
			_panelGameObject.SetActive(true);
			_moonhungerLevel.SetTerm(SavesHandler.ActiveSave.WorldData.MoonhungerActive ? _moonhungerOnTerm : _moonhungerOffTerm);
			_goldValueText.text = PlayerInventory.GoldCurrent.ToString();
			_glandsValueText.text = PlayerInventory.GlandsCurrent.ToString();

			_braveryLevel.text = SavesHandler.ActiveSave.BraveryData.BraveryLevel.ToString();

			var pairs = AssetDatabaseSO.Instance.CloningSystemSettings.BraveryBonusEffects;
			var actives = SavesHandler.ActiveSave.BraveryData.BraveryBonusesActive;
			for (int i = 0; i < actives.Count; i++)
			{
				var instance = Instantiate(_braveryInfoPrefab, _panelGameObject.transform);
				_braveryInfos.Add(instance);
				// Each active entry is an index into BraveryBonusEffects. For example, actives [2,
				// 0] produce rows for effect 2 and then effect 0.
				instance.Init(pairs[actives[i]].Effect);
			}

			for (int i = 0; i < _braveryInfos.Count; i++)
			{
				// Rows are set active after they are created, so the prefab's own active state
				// does not decide whether they show.
				_braveryInfos[i].gameObject.SetActive(true);
			}
		}

		private void OnDisable()
		{
			for (int i = _braveryInfos.Count - 1; i >= 0; i--)
			{
				Destroy(_braveryInfos[i].gameObject);
			}
			// The list is cleared so that the next OnEnable starts with no stale references.
			_braveryInfos.Clear();
		}
	}
}
