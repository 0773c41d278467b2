/*
 * Dash unit: when its dash ends, it kills its health entity and destroys itself, and when asked it
 * turns to face the player.
 */
using UnityEngine;

public class UnitPawnBossSculptorChokranDash : UnitPawn
{
    private void OnDashCompleted()
    {
        _healthEntity.Die();
        Destroy(this.gameObject);
    }

    private void OnTurnToPlayer()
    {
        PlayerController player = Singleton<SceneController>.Instance.Player;
        SetFlipLeft(player.transform.position.x < transform.position.x, true);
    }
}
