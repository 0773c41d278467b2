/*
 * Spell that needs a grave within _range of the player's raycast target and, on cast, sends a
 * detonation ray from that point to every active grave within range.
 */
using MoonscarsUI;
using UnityEngine;

[CreateAssetMenu(fileName = "Item_GravesDetonate", menuName = "Player Items/Spells/Grave Detonate")]
public class PlayerItemSpellDetonateGraves : PlayerItemSpell
{
    [Header("Grave Detonate")]
    [SerializeField] private float _range = 4f;
    [SerializeField] private GraveDetonateRay _detonateRayPrefab;
    
    public override bool ValidateCanRun()
    {
        // Cooldown and mana are checked first, so the grave search and its message only run when
        // those pass.
        if (!base.ValidateCanRun())
        {
            return false;
        }

        Singleton<UnitsHandler>.Instance.FindNearestGrave(Singleton<SceneController>.Instance.Player.BehaviourRaycastTarget.position, out float toGraveDistance);
        // A grave at exactly _range passes this check.
        if (toGraveDistance > _range)
        {
            Singleton<ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(
                SystemMessagesSO.EMessageTemplate.NoGraveInProximity, Icon ); 
            return false;
        }

        return true;
    }

    public override void DoAction(PlayerPawn player)
    {
        base.DoAction(player);

        // Center and ray owner come from the scene's player, not from the player argument.
        PlayerPawn playerPawn = Singleton<SceneController>.Instance.Player.PlayerPawn;
        Vector2 center = playerPawn.BehaviourRaycastTarget.position;

        UnitSpawnerGrave[] graves = Singleton<UnitsHandler>.Instance.ActiveSpawnerGraves;

        var validGraves =  new System.Collections.Generic.List<UnitSpawnerGrave>();
        for (int i = 0; i < graves.Length; i++)
        {
            // Selection here uses strictly less than _range.
            if (Vector2.Distance(graves[i].transform.position, center) < _range)
            {
                validGraves.Add(graves[i]);
            }
        }

        for (int i = 0; i < validGraves.Count; i++)
        {
            GraveDetonateRay detonateRayInstance = Instantiate(_detonateRayPrefab, center, Quaternion.identity);
            // The last argument grows with distance, 0.25 per unit plus 0.5, so a grave 4 units
            // away gives 1.5.
            detonateRayInstance.Init(playerPawn, validGraves[i],
                Vector2.Distance(center, validGraves[i].transform.position) * 0.25f + 0.5f);
        }
    }
}
