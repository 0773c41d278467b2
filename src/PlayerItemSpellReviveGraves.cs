/*
 * Revive spell allowed only when the nearest grave is within _minDistanceToGrave of the player's
 * raycast target. On cast it searches a slightly wider radius, picks up to _spawnCount graves
 * closest to that point and sends a revive ray to each. The center and ray owner come from the
 * scene's player rather than the player argument.
 */
using MoonscarsUI;
using UnityEngine;

[CreateAssetMenu(fileName = "Item_GravesRevive", menuName = "Player Items/Spells/Grave Revive")]
public class PlayerItemSpellReviveGraves : PlayerItemSpell
{
    [Header("Grave Revive")]
    [SerializeField] private float _minDistanceToGrave = 2f;
    [SerializeField] private Enemy12ReviveRay _reviveRayPrefab;
    [SerializeField] private int _spawnCount = 1;
    [SerializeField] private float _onActionAddRange = 0.32f;

    public override bool ValidateCanRun()
    {
        if (!base.ValidateCanRun())
        {
            return false;
        }

        Singleton<UnitsHandler>.Instance.FindNearestGrave(
            Singleton<SceneController>.Instance.Player.BehaviourRaycastTarget.position, out float toGraveDistance);
        // A grave at exactly the limit still passes.
        if (toGraveDistance > _minDistanceToGrave)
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

        // The cast search is wider than the validation limit, e.g. 2 + 0.32 gives 2.32 units.
        float range = _minDistanceToGrave + _onActionAddRange;
        PlayerPawn playerPawn = Singleton<SceneController>.Instance.Player.PlayerPawn;
        Vector2 center = playerPawn.BehaviourRaycastTarget.position;
  
        UnitSpawnerGrave[] graves = Singleton<UnitsHandler>.Instance.ActiveSpawnerGraves;

        var validGraves =  new System.Collections.Generic.List<UnitSpawnerGrave>();
        for (int i = 0; i < graves.Length; i++)
        {
            if (Vector2.Distance(graves[i].transform.position, center) < range)
            {
                validGraves.Add(graves[i]);
            }
        }

        // Will check the closest graves and revive based on the spawn count.
        var graveRevives = new System.Collections.Generic.List<UnitSpawnerGrave>();
        // Each pass takes the nearest remaining grave and removes it from the candidates, so no
        // grave is picked twice; e.g. with a count of 2 and graves at 1.0, 1.8 and 2.1 it picks
        // 1.0 then 1.8. With fewer candidates than the count, later passes find nothing.
        for (int i = 0; i < _spawnCount; i++)
        {
            UnitSpawnerGrave closestGrave = null;
            // range is reused as the running minimum, since the radius filter is already done.
            range = Mathf.Infinity;
            
            for (int j = 0; j < validGraves.Count; j++)
            {
                UnitSpawnerGrave candidateGrave = validGraves[j];
                float toGraveDistance = Vector2.Distance(candidateGrave.transform.position, center);
                if (toGraveDistance < range)
                {
                    range = toGraveDistance;
                    closestGrave = candidateGrave;
                }
            }

            if (closestGrave != null)
            {
                validGraves.Remove(closestGrave);
                graveRevives.Add(closestGrave);
            }
        }

        for (int i = 0; i < graveRevives.Count; i++)
        {
            Enemy12ReviveRay reviveRayInstance = Instantiate(_reviveRayPrefab, center, Quaternion.identity);
            // One ray per selected grave, each starting from the center.
            reviveRayInstance.Init(playerPawn, graveRevives[i]);
        }
    }
}
