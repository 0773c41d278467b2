/*
 * Adds nothing, so it behaves exactly as DamageReceiver.
 */
using UnityEngine;

public class DamageReceiverEnemyGolem : DamageReceiver
{
}
