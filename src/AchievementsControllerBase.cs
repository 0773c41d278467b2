using System;

/// <summary>
/// The bridge from the game's achievements to a platform's achievement service. Instance makes the
/// controller of the platform service that is running (GOG Galaxy, else Steam) on first use, and
/// is null while none is. This base is the controller of a service that hands out no data: nothing
/// reads as completed, stats read 0 and every write is dropped; platform controllers override it.
/// </summary>
public class AchievementsControllerBase : IDisposable
{
    private static AchievementsControllerBase _instance;

    public static AchievementsControllerBase Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = CreateForRunningPlatform();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Disposes the current controller; the next Instance makes a new one.
    /// </summary>
    public static void ResetInstance()
    {
        if (_instance != null)
        {
            _instance.Dispose();
            _instance = null;
        }
    }

    private static AchievementsControllerBase CreateForRunningPlatform()
    {
        if (GogGalaxyManager.IsInitialized())
        {
            return new AchievementsControllerGog();
        }
        if (SteamManager.Initialized)
        {
            return new AchievementsControllerSteam();
        }
        return null;
    }

    public AchievementsControllerBase()
    {
    }

    /// <summary>
    /// Whether the service has handed over the player's achievements and stats.
    /// </summary>
    public virtual bool AchievementDataInitialized
    {
        get { return false; }
    }

    public virtual bool GetIsAchievementCompleted(AchievementBase achievement)
    {
        return false;
    }

    public virtual int GetAchievementStat(AchievementBase achievement)
    {
        return 0;
    }

    public virtual void UpdateAchievementStat(AchievementBase achievement)
    {
    }

    public virtual void CompleteAchievement(AchievementBase achievement)
    {
    }

    public virtual void UploadStats()
    {
    }

    public virtual void ResetAchievements()
    {
    }

    public virtual void Dispose()
    {
    }
}
