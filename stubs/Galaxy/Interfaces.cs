// Stand-in for the GOG Galaxy SDK's service interfaces (IStats, IApps, IUser) and GalaxyID: types only, since GalaxyInstance never hands one out.
namespace Galaxy.Api
{
    public interface IStats
    {
        void RequestUserStatsAndAchievements();

        void GetAchievement(string name, ref bool unlocked, ref uint unlockTime);

        void SetAchievement(string name);

        int GetStatInt(string name);

        void SetStatInt(string name, int value);

        void StoreStatsAndAchievements();

        void ResetStatsAndAchievements();
    }

    public interface IApps
    {
        string GetCurrentGameLanguage();
    }

    public interface IUser
    {
        bool SignedIn();
    }

    /// <summary>
    /// The id of a Galaxy user or other entity.
    /// </summary>
    public class GalaxyID
    {
        private readonly ulong _value;

        public GalaxyID(ulong value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
