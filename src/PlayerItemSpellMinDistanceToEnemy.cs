/*
 * Spell gate that requires at least one active unit within _minimumDistanceValidation of the
 * player's raycast target that is targetable by a chain jumper, optionally with no ground
 * collision between them. If none qualifies, it shows the no-enemy message and refuses the cast.
 */
using UnityEngine;
using MoonscarsUI;

[CreateAssetMenu(fileName = "Item_ActiveNew", menuName = "Player Items/Spells/Minimum Distance To Enemy Spell")]
public class PlayerItemSpellMinDistanceToEnemy : PlayerItemSpell
{
    [Header("Chain Lightning")]
    [SerializeField] private float _minimumDistanceValidation;
    [SerializeField] private bool _checkCollisionsToo;

    public override bool ValidateCanRun()
    {
        if (!base.ValidateCanRun())
        {
             return false; 
        }
            
        // The loop returns on the first qualifying unit, so the message is shown only when every
        // unit fails.
        UnitController[] units = Singleton<UnitsHandler>.Instance.ActiveUnits;
        var playerPos = (Vector2)Singleton<SceneController>.Instance.Player.BehaviourRaycastTarget.position;
        for (int i = 0; i < units.Length; i++)
        {
            UnitController unit = units[i];
            var unitPos = (Vector2)unit.BehaviourRaycastTarget.position;
            float distance = Vector2.Distance(unitPos, playerPos);
            if (distance <= _minimumDistanceValidation && unit.IsTargetableForChainJumper)
            {
                if (_checkCollisionsToo)
                {
                    // The ray length is the distance to the unit, so only ground geometry between
                    // the player and that unit counts; hits go into the shared pool.
                    int hits = Physics2D.Raycast(playerPos, (unitPos - playerPos).normalized,
                        Constants.Physics.LevelCollisionsOnlyGroundContactFilter,
                        Constants.Physics.RaycastHit2DPool,
                        distance);
                        
                    // Editor aid: white means a clear line, magenta a blocked one, shown for one
                    // second.
                    Debug.DrawRay(playerPos,(unitPos - playerPos).normalized * distance, hits == 0 ? Color.white : Color.magenta, 1f);
                    
                    // A blocked unit does not end the search; the next unit is still checked.
                    if (hits == 0)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
            
        Singleton<ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.NoEnemyInProximity, Icon);
            
        return false;
    }
}
