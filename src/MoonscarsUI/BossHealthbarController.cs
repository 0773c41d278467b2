/*
 * Shows a boss health bar with a name label in the localized font. The bar is bound either to a
 * unit's HealthEntity or to a given HealthEntity, and both entry points run the same steps. Hide
 * clears the bar before the base view hides.
 */
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class BossHealthbarController : UIView
    {
        [SerializeField] private UnitHealthbar _healthBar;
        [SerializeField] private TextMeshProUGUI _unitNameText;

        public void ShowForUnit(UnitController unit, string unitName)
        {
            Show(true);

            _healthBar.Init(unit.HealthEntity);
            _healthBar.gameObject.SetActive(true);

            _unitNameText.text = unitName;

            _unitNameText.SetLocalizedFont();
        }

        public void ShowForHealthEntity(HealthEntity healthEntity, string unitName)
        {
            Show(true);

            _healthBar.Init(healthEntity);
            _healthBar.gameObject.SetActive(true);

            _unitNameText.text = unitName;

            _unitNameText.SetLocalizedFont();
        }

        public override void Hide(bool instant = false)
        {
            _healthBar.Clear();

            base.Hide(instant);
        }
    }
}
