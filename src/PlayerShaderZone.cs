/*
 * Shading zone driven by 2D trigger contacts. A Player- or Enemy-layer collider that carries a
 * UnitController fades that unit's shader to _targetSettings on entry and to _onExitSettings on
 * exit, both over _duration. The settings for each choice are looked up from the scene shading
 * asset at every event.
 */
using UnityEngine;

public class PlayerShaderZone : MonoBehaviour
{
    [SerializeField]
    private ShadingSettingsSO.EShadingChoice _targetSettings;
    [SerializeField]
    private ShadingSettingsSO.EShadingChoice _onExitSettings;
    [SerializeField]
    private float _duration;

    private void OnUnitEnter(UnitController unit)
    {
        UnitShaderSettings settings = AssetDatabaseSO.Instance.SceneShadingSettings
            .GetPlayerShaderSettings(_targetSettings);

        unit.UnitPawn.ShaderController.FadeTo(settings, _duration);
    }

    private void OnUnitExit(UnitController unit)
    {
        UnitShaderSettings settings = AssetDatabaseSO.Instance.SceneShadingSettings
            .GetPlayerShaderSettings(_onExitSettings);

        unit.UnitPawn.ShaderController.FadeTo(settings, _duration);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Colliders on other layers are ignored even if they carry a UnitController.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || 
            collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            UnitController unitController = collider.GetComponent<UnitController>();

            // False when the collider's own GameObject has no UnitController, because GetComponent
            // does not search parents.
            if (unitController)
            {
                OnUnitEnter(unitController);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player") ||
            collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            UnitController unitController = collider.GetComponent<UnitController>();

            if (unitController)
            {
                OnUnitExit(unitController);
            }
        }
    }
}
