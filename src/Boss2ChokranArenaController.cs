/*
 * Scripts the Chokran boss arena in two stages. Awake listens for a death from the NPC spawner,
 * and that death finds the boss, starts listening for its death and activates the arena camera
 * zone. The boss death broadcasts the defeat event, shows two announcements, turns moon hunger off
 * in the active save and releases the camera seven seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoonscarsUI;
using SaveSystem;

public class Boss2ChokranArenaController : MonoBehaviour
{
    [SerializeField]
    private CameraZoneArena _cameraZoneArena;

    [SerializeField]
    private UnitSpawner _npcSpawner;

    private UnitControllerBoss2 _bossController;

    private IEnumerator CLateCameraRelease()
    {
        // Late release of camera
        yield return new WaitForSeconds(7f);

        _cameraZoneArena.Deactivate();
    }

    private void OnNpcDeath(UnitSpawner spawner, UnitController unit)
    {
        // Unsubscribing first means only the first NPC death runs this stage.
        _npcSpawner.OnUnitDeath -= OnNpcDeath;

        // Kept in a field so OnBossDeath and OnDestroy can unsubscribe from it.
        _bossController = FindObjectOfType<UnitControllerBoss2>();
        _bossController.OnDeathCallback += OnBossDeath;

        _cameraZoneArena.Activate();
    }

    private void OnBossDeath(UnitController boss)
    {
        _bossController.OnDeathCallback -= OnBossDeath;

        EventMessenger.Broadcast(new EventBossDefeated { BossType = EventBossDefeated.EBossType.Chokran });

        Singleton<ScreenUIController>.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.PristineKilled);

        // Turn OFF moon hunger
        SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(false);

        Singleton<ScreenUIController>.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MoonhungerOff);

        StartCoroutine(CLateCameraRelease());
    }

    private void Awake()
    {
        _npcSpawner.OnUnitDeath += OnNpcDeath;
    }

    private void OnDestroy()
    {
        if (_npcSpawner != null)
        {
            // _bossController stays null until an NPC has died, so the boss handler may never have
            // been attached.
            _npcSpawner.OnUnitDeath -= OnNpcDeath;
        }
        if (_bossController != null)
        {
            _bossController.OnDeathCallback -= OnBossDeath;
        }
    }
}
