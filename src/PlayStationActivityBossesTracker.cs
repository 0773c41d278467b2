/// <summary>
/// Listens for boss-defeated messages while enabled and logs the defeated boss type. It subscribes
/// in OnEnable, unsubscribes in OnDisable and registers itself as a singleton on Awake.
/// </summary>
public class PlayStationActivityBossesTracker : Singleton<PlayStationActivityBossesTracker>
{
    private void OnMessageReceived(EventMessage e)
    {
        if (e is EventBossDefeated eb)
        {
            var bossType = eb.BossType;
            UnityEngine.Debug.Log("PS Activity - boss killed: " + bossType);
        }
    }

    void Awake()
    {
        RegisterSingleton(this);
    }

    private void OnDestroy()
    {
        ResetInstance();
    }

    void OnEnable()
    {
        EventMessenger.Subscribe<EventBossDefeated>(OnMessageReceived);
    }

    void OnDisable()
    {
        EventMessenger.Unsubscribe<EventBossDefeated>(OnMessageReceived);
    }
}
