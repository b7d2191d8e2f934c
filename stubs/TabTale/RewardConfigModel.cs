// Replacement for the publisher SDK's reward tables (src/Resources/Config/RewardConfigData.json and
// RewardItemConfigData.json): a reward (a daily reward, a mystery box, a free item) and its possible prizes.
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public enum RewardSelection
    {
        // One prize picked at random, each with the chance weight / total weight.
        Weighted,
        // The prizes in index order, one per collection; the last one repeats once all were collected.
        Sequential
    }

    public class RewardConfigData : IConfigData
    {
        public string id = "";
        public RewardSelection selection;
        // Collectable once per calendar day.
        public bool daily;

        public string GetId()
        {
            return id;
        }
    }

    public class RewardConfigModel : ConfigModel<RewardConfigData>
    {
    }

    public class RewardItemConfigData : IConfigData
    {
        public string id = "";
        public string rewardConfigId = "";
        public int index;
        public int weight = 1;
        public List<GameElementData> rewards = new List<GameElementData>();

        public string GetId()
        {
            return id;
        }
    }

    public class RewardItemConfigModel : ConfigModel<RewardItemConfigData>
    {
        public RewardItemConfigData GetItemById(string id)
        {
            return GetConfig(id);
        }

        /// <summary>The prizes of one reward, in index order.</summary>
        public List<RewardItemConfigData> GetRewardItems(string rewardConfigId)
        {
            return GetAllConfigs().Where(r => r.rewardConfigId == rewardConfigId).OrderBy(r => r.index).ToList();
        }
    }
}
