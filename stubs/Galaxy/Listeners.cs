// Stand-in for the GOG Galaxy SDK's listener classes: the callback bases the game overrides; with the service never initialised, no callback ever arrives.
using System;

namespace Galaxy.Api
{
    public abstract class IGalaxyListener : IDisposable
    {
        /// <summary>
        /// Unregisters the listener; nothing is registered with a service that never started.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public abstract class IUserStatsAndAchievementsRetrieveListener : IGalaxyListener
    {
        public enum FailureReason
        {
            FAILURE_REASON_UNDEFINED,
            FAILURE_REASON_CONNECTION_FAILURE,
        }

        public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);

        public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
    }

    public abstract class IStatsAndAchievementsStoreListener : IGalaxyListener
    {
        public enum FailureReason
        {
            FAILURE_REASON_UNDEFINED,
            FAILURE_REASON_CONNECTION_FAILURE,
        }

        public abstract void OnUserStatsAndAchievementsStoreSuccess();

        public abstract void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason);
    }

    public abstract class IAchievementChangeListener : IGalaxyListener
    {
        public abstract void OnAchievementUnlocked(string name);
    }

    /// <summary>
    /// The "global" listeners receive every notification of their kind once created.
    /// </summary>
    public abstract class GlobalUserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
    {
    }

    public abstract class GlobalStatsAndAchievementsStoreListener : IStatsAndAchievementsStoreListener
    {
    }

    public abstract class GlobalAchievementChangeListener : IAchievementChangeListener
    {
    }
}
