/*
 * A HUD view of bravery progress: a fill bar for points toward the next level, and one icon per
 * active bonus with a frame on moonblessed slots. OnEnable reads current values from the active
 * save and subscribes to its BraveryData events. Those events redraw the bar or the icons as
 * points, levels and bonuses change, and OnDisable unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class BraveryStatus : UIView
    {
        [SerializeField] private Image _braveryBar;
        [SerializeField] private Image[] _braveryBonusImages;
        [SerializeField] private Image[] _braveryBonusFrames;
        [SerializeField] private GameObject _highlight;
        [SerializeField] private GameObject _highlightOnce;
        [SerializeField] private float _firstTimeHintDuration = 10f;
        [Space]
        [SerializeField] private GameObject _firstTimeHint;

        private int _braveryPoints;
        private int _braveryLevel;

        public void ShowFirstTimeHint()
        {
            _firstTimeHint.SetActive(true);

            // The hint object is destroyed, not hidden, after _firstTimeHintDuration seconds.
            Destroy(_firstTimeHint, _firstTimeHintDuration);
        }

        private void InitBraveryBonuses()
        {
            CloningSystemSettingSO.BraveryBonusPair[] bonusEffects = AssetDatabaseSO.Instance.CloningSystemSettings.BraveryBonusEffects;
            var activeBonuses = SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryBonusesActive;
            var moonblessedBonuses = SaveSystem.SavesHandler.ActiveSave.BraveryData.MoonblessedActiveBonuses;

            for (int i = 0; i < _braveryBonusImages.Length; i++)
            {
                // activeBonuses holds indices into bonusEffects, but moonblessedBonuses is checked
                // against the slot position i. For example, with two active bonuses only slots 0
                // and 1 show, and slot 1 gets a frame if moonblessedBonuses contains 1.
                bool active = i < activeBonuses.Count;

                _braveryBonusImages[i].gameObject.SetActive(i < activeBonuses.Count);

                if (active)
                {
                    _braveryBonusImages[i].sprite = bonusEffects[activeBonuses[i]].Effect.IconSmall;
                    _braveryBonusFrames[i].gameObject.SetActive(moonblessedBonuses.Contains(i));
                }
            }

            // The highlight shows while unspent points remain.
            _highlight.SetActive(SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryPointsLeftToUse > 0);
        }

        private void OnBraveryPointsUpdate(int current, int max)
        {
            _braveryPoints = current;

            // At max level the bar stays full. Otherwise the float casts avoid integer division,
            // so 30 of 120 gives 0.25 rather than 0.
            _braveryBar.fillAmount = _braveryLevel == AssetDatabaseSO.Instance.CloningSystemSettings.BraveryMaxLevel ?
                1f : (float)current / (float)max;

            // Every points change turns _highlightOnce on, and nothing here turns it off.
            _highlightOnce.SetActive(true);
        }

        private void OnBraveryNewLevel(int level, int bonusPointsLeft)
        {
            // The next points update compares this stored level with the max level to decide
            // whether the bar is full.
            _braveryLevel = level;

            InitBraveryBonuses();
        }

        private void OnBraveryNewBonus(UnitModifierBase effect, int slotNumber)
        {
            InitBraveryBonuses();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            SaveSystem.SavesHandler.ActiveSave.BraveryData.OnPointsChanged += OnBraveryPointsUpdate;
            SaveSystem.SavesHandler.ActiveSave.BraveryData.OnLevelChanged += OnBraveryNewLevel;
            SaveSystem.SavesHandler.ActiveSave.BraveryData.OnBonusAdded += OnBraveryNewBonus;

            _braveryPoints = SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryPoints;
            _braveryLevel = SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryLevel;

            _braveryBar.fillAmount = _braveryLevel == AssetDatabaseSO.Instance.CloningSystemSettings.BraveryMaxLevel ?
                1f : (float)_braveryPoints / (float)SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryPointsToNextLevel;

            InitBraveryBonuses();
        }

        protected override void OnDisable()
        {
            SaveSystem.SavesHandler.ActiveSave.BraveryData.OnPointsChanged -= OnBraveryPointsUpdate;
            SaveSystem.SavesHandler.ActiveSave.BraveryData.OnLevelChanged -= OnBraveryNewLevel;
            SaveSystem.SavesHandler.ActiveSave.BraveryData.OnBonusAdded -= OnBraveryNewBonus;
        }
    }
}
