// Replacement for the publisher SDK's remaining tables (src/Resources/Config/<Data>.json): texts, ranks,
// categories, achievements (steps to complete) and leaderboards (the platform's id for each).
namespace TabTale
{
    public class TextConfigData : IConfigData
    {
        public string id = "";

        public string GetId()
        {
            return id;
        }
    }

    public class TextConfigModel : ConfigModel<TextConfigData>
    {
    }

    public class RankConfigData : IConfigData
    {
        public string id = "";

        public string GetId()
        {
            return id;
        }
    }

    public class RankConfigModel : ConfigModel<RankConfigData>
    {
    }

    public class CategoryConfigData : IConfigData
    {
        public string id = "";

        public string GetId()
        {
            return id;
        }
    }

    public class CategoryConfigModel : ConfigModel<CategoryConfigData>
    {
    }

    public class AchievementsConfigData : IConfigData
    {
        public string id = "";
        public int steps = 1;

        public string GetId()
        {
            return id;
        }
    }

    public class AchievementsConfigModel : ConfigModel<AchievementsConfigData>
    {
    }

    public class LeaderboardConfigData : IConfigData
    {
        public string id = "";
        public string leaderboardId = "";

        public string GetId()
        {
            return id;
        }
    }

    public class LeaderboardConfigModel : ConfigModel<LeaderboardConfigData>
    {
        /// <summary>The platform's leaderboard id for a named leaderboard; the name itself when it has no row.</summary>
        public string GetLeaderboardId(string name)
        {
            LeaderboardConfigData leaderboard = GetConfig(name);
            return leaderboard == null ? name : leaderboard.leaderboardId;
        }
    }
}
