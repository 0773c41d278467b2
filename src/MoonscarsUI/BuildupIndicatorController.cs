/*
 * Keeps one indicator widget per buildup modifier on a unit's health bar, driven by the unit's
 * modifier events. Init subscribes to the modifier controller. The first time a modifier listed in
 * the asset database's buildup table is applied, a widget is created, and each application adds a
 * stack. Each removal takes a stack off, and the widget is destroyed when the count reaches zero.
 * OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoonscarsUI
{
    public class BuildupIndicatorController : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _contentParent;

        private UnitModifierController _modifierController;
        private Dictionary<UnitModifierBase, HealthbarBuildupIndicator> _activeIndicators;

        /// <summary>
        /// If the entity has no UnitModifierController, nothing is subscribed and the dictionary
        /// stays null, so neither handler can run.
        /// </summary>
        public void Init(HealthEntity healthEntity)
        {
            _modifierController = healthEntity.GetComponent<UnitModifierController>();
            if (_modifierController != null)
            {
                _activeIndicators = new Dictionary<UnitModifierBase, HealthbarBuildupIndicator>();
                _modifierController.OnModifierSelfAppliedEvent += OnModifierApplied;
                _modifierController.OnModifierSelfRemovedEvent += OnModifierRemoved;
            }
        }

        private void OnModifierApplied(UnitModifierBase mod)
        {
            // Modifiers absent from the buildup table are ignored. One widget per modifier is
            // kept, and each matching table row adds one stack.
            for (int i = 0; i < AssetDatabaseSO.Instance.BuildupInfoUI.Length; i++)
            {
                if (mod == AssetDatabaseSO.Instance.BuildupInfoUI[i].Modifier)
                {
                    if (!_activeIndicators.TryGetValue(mod, out HealthbarBuildupIndicator buildupIndicator))
                    {
                        buildupIndicator = Instantiate(AssetDatabaseSO.Instance.BuildupInfoUI[i].IndicatorUI, _contentParent);
                        _activeIndicators[mod] = buildupIndicator;
                    }
                    buildupIndicator.StacksIncrease();
                }
            }
        }

        private void OnModifierRemoved(UnitModifierBase mod)
        {
            if (_activeIndicators.TryGetValue(mod, out HealthbarBuildupIndicator buildupIndicator))
            {
                // StacksDecrease returns the remaining count. A removal for a modifier with no
                // widget does nothing.
                if (buildupIndicator.StacksDecrease() <= 0)
                {
                    _activeIndicators.Remove(mod);
                    Destroy(buildupIndicator.gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            if (_modifierController != null)
            {
                _modifierController.OnModifierSelfAppliedEvent -= OnModifierApplied;
                _modifierController.OnModifierSelfRemovedEvent -= OnModifierRemoved;
            }
        }
    }
}
