/*
 * Spell that spawns a unit prefab at the caster's position, tints it with the caster's linked
 * shading choice, and moves it into the functional scene of the streamed area containing that
 * point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Item_SpellSpawnUnit", menuName = "Player Items/Spells/Spawn Unit")]
public class PlayerItemSpellSpawnUnit : PlayerItemSpell
{
    [Header("Spawn Unit Spell")]
    [SerializeField] private UnitController _unitPrefab;

    public override void DoAction(PlayerPawn player)
    {
        base.DoAction(player);
        
        Vector3 spawnPos = player.transform.position;
        // The spawned unit is placed at z = -1 regardless of the caster's depth.
        spawnPos.z = -1f;
        UnitController unitCtrl = UnityEngine.Object.Instantiate(_unitPrefab,spawnPos, Quaternion.identity);
        unitCtrl.UnitPawn.ApplyShading(player.ShaderController.TargetSettings.LinkedChoice, .1f);

        AdditiveSceneController spawnScene = Singleton<SceneStreamerController>.Instance.GetSceneAtPoint(spawnPos);
        if (spawnScene != null)
        {
            if (spawnScene.FunctionalScene.isLoaded && spawnScene.FunctionalScene.IsValid())
            {
                SceneManager.MoveGameObjectToScene(unitCtrl.gameObject, spawnScene.FunctionalScene);
            }
            else
            {
                // Without a loaded functional scene, the unit stays in its current scene and is
                // destroyed after 30 seconds.
                UnityEngine.Object.Destroy(unitCtrl.gameObject, 30f);
                Debug.LogError($"{nameof(PlayerItemSpellSpawnUnit)}::{nameof(DoAction)}() - Functional scene not loaded for scene: {spawnScene.GetSceneName()}");
            }
        }
        else
        {
            // With no streamed scene at the point, the unit remains where it spawned and only an
            // error is logged.
            Debug.LogError($"{nameof(PlayerItemSpellSpawnUnit)}::{nameof(DoAction)}() - No collision scene found at point: {spawnPos}");
        }
    }
}
