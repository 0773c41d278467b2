/*
 * Connects achievements to the GOG Galaxy stats service. The constructor creates the retrieve,
 * store and change listeners and, when the user is signed in, requests the user's stats and
 * achievements. AchievementDataInitialized stays false until the retrieve listener reports
 * success. Every query and write checks that flag first and returns false, zero or nothing until
 * data has arrived. Writes set a stat or achievement and then store to the service at once, and
 * each Galaxy error is caught and logged instead of reaching callers.
 */
using UnityEngine;
using Galaxy.Api;

public class AchievementsControllerGog : AchievementsControllerBase
{
    /// <summary>
    /// Records whether the asynchronous retrieve request succeeded; a failure sets the flag false,
    /// so data reads as not initialized.
    /// </summary>
    private class UserStatsAndAchievementsRetrieveListener : GlobalUserStatsAndAchievementsRetrieveListener
    {
        public bool Retrieved = false;

        public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
        {
            Retrieved = true;
            Debug.Log("User " + userID + " stats and achievements retrieved");
        }
 
        public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
        {
            Retrieved = false;
            Debug.LogWarning("User " + userID + " stats and achievements could not be retrieved, for reason " + failureReason);
        }
    }

    /// <summary>
    /// Only logs the outcome of store requests; neither result is passed back to callers.
    /// </summary>
    private class StatsAndAchievementsStoreListener : GlobalStatsAndAchievementsStoreListener
    {
        public override void OnUserStatsAndAchievementsStoreFailure(IStatsAndAchievementsStoreListener.FailureReason failureReason)
        {
            Debug.LogWarning("OnUserStatsAndAchievementsStoreFailure: " + failureReason);
        }

        public override void OnUserStatsAndAchievementsStoreSuccess()
        {
            Debug.Log("OnUserStatsAndAchievementsStoreSuccess");
        }
    }

    /// <summary>
    /// Logs unlock notifications by achievement name.
    /// </summary>
    private class AchievementChangeListener : GlobalAchievementChangeListener
    {
        public override void OnAchievementUnlocked(string name)
        {
            Debug.Log("Achievement \"" + name + "\" unlocked");
        }
    }

    /// <summary>
    /// The listeners are created before the request is sent; Dispose releases and nulls them.
    /// </summary>
    private UserStatsAndAchievementsRetrieveListener _achievementRetrieveListener;
    private AchievementChangeListener _achievementChangeListener;
    private StatsAndAchievementsStoreListener _achievementStoreListener;

    /// <summary>
    /// False before the retrieve callback succeeds and after Dispose has nulled the listener.
    /// </summary>
    public override bool AchievementDataInitialized => _achievementRetrieveListener != null && _achievementRetrieveListener.Retrieved;

    public AchievementsControllerGog() : base()
    {
        _achievementRetrieveListener = new UserStatsAndAchievementsRetrieveListener();
        _achievementChangeListener = new AchievementChangeListener();
        _achievementStoreListener = new StatsAndAchievementsStoreListener();

        if (GogGalaxyManager.Instance.IsSignedIn)
        {
            // The listener was just created, so this holds and the request is sent whenever the
            // user is signed in.
            if (!AchievementDataInitialized)
            {
                // get achievements
                try
                {
                    GalaxyInstance.Stats().RequestUserStatsAndAchievements();
                }
                catch (GalaxyInstance.Error e)
                {
                    // A failed request leaves data uninitialized, so later calls return their
                    // defaults.
                    Debug.LogWarning("Achievements definitions could not be retrived for reason: " + e);
                }
            }
        }
    }

    /// <summary>
    /// Disposes each listener once and nulls it; afterwards the flag reads false and every call
    /// skips Galaxy.
    /// </summary>
    public override void Dispose()
    {
        if (_achievementRetrieveListener != null)
        {
            _achievementRetrieveListener.Dispose();
            _achievementRetrieveListener = null;
        }

        if (_achievementChangeListener != null)
        {
            _achievementChangeListener.Dispose();
            _achievementChangeListener = null;
        }

        if (_achievementStoreListener != null)
        {
            _achievementStoreListener.Dispose();
            _achievementStoreListener = null;
        }
    }

    public override bool GetIsAchievementCompleted(AchievementBase achievement)
    {
        if (!AchievementDataInitialized)
        {
            return false;
        }

        Debug.Log("trying etting ach status for " + achievement.ID_GOG);

        // Stays false on error, so a failed lookup reads as locked.
        bool unlocked = false;
        try
        {
            uint unlockTime = 0;
            // The unlock time is read but only logged.
            GalaxyInstance.Stats().GetAchievement(achievement.ID_GOG, ref unlocked, ref unlockTime);
            Debug.Log("Achievement: \"" + achievement.ID_GOG + "\" unlocked: " + unlocked + " unlock time: " + unlockTime);
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not get status of achievement " + achievement.ID_GOG + " for reason: " + e);
        }

        return unlocked;
    }

    // For gradual achievements
    public override int GetAchievementStat(AchievementBase achievement)
    {
        if (!AchievementDataInitialized)
        {
            // Zero while data is not ready, which RefreshData then takes as the current value.
            return default;
        }

        // An error leaves progress at 0.
        int progress = 0;
        try
        {
            progress = GalaxyInstance.Stats().GetStatInt(achievement.StatID_GOG);
            Debug.Log("Stat with key " + achievement.StatID_GOG + " has value " + progress);
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not get value of statistic " + achievement.StatID_GOG + " for reason: " + e);
        }

        return progress;
    }

    public override void UpdateAchievementStat(AchievementBase achievement)
    {
        // Achievements without a GOG stat id keep their progress only locally.
        if (string.IsNullOrEmpty(achievement.StatID_GOG))
        {
            return;
        }

        if (!AchievementDataInitialized)
        {
            return;
        }

        try
        {
            // Writes the running total from the achievement, not the increment just added.
            GalaxyInstance.Stats().SetStatInt(achievement.StatID_GOG, achievement.CurrentValue);

            // !!! always sync !!!
            GalaxyInstance.Stats().StoreStatsAndAchievements();

            Debug.Log($"Stat {achievement.StatID_GOG} set to {achievement.CurrentValue}");
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning($"Could not set value of statistic {achievement.StatID_GOG} for reason: {e}");
        }
    }

    public override void CompleteAchievement(AchievementBase achievement)
    {
        if (!AchievementDataInitialized)
        {
            return;
        }

        try
        {
            // Unlock errors are only logged; the base class has already marked the achievement
            // completed.
            GalaxyInstance.Stats().SetAchievement(achievement.ID_GOG);
            // !!! always sync !!!
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning($"Achievement {achievement.ID_GOG} could not be unlocked for reason: {e}");
        }
    }

    /// <summary>
    /// Stores on demand; stat and unlock writes here already store after each change.
    /// </summary>
    public override void UploadStats()
    {
        if (!AchievementDataInitialized)
        {
            return;
        }

        try
        {
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not store stats and achievements for reason: " + e);
        }
    }

    public override void ResetAchievements()
    {
        if (!AchievementDataInitialized)
        {
            return;
        }

        try
        {
            // Clears stats and achievements on the service; the achievement assets keep their
            // values until RefreshData reads again.
            GalaxyInstance.Stats().ResetStatsAndAchievements();
            Debug.Log("User stats and achievements reset");
        }
        catch (GalaxyInstance.Error e)
        {
            Debug.LogWarning("Could not get reset user stats and achievements for reason: " + e);
        }
    }
}
