// Replacement for the publisher SDK's reward state: for each reward, the prizes collected (their index in
// the reward's list, in order) and when it was last collected, kept in RewardState.json in the data folder.
using System;
using System.Collections.Generic;

namespace TabTale
{
    public class RewardStateModel
    {
        private class RewardHistory
        {
            public List<int> indices = new List<int>();
            public DateTime lastClaim;
        }

        private class State
        {
            public Dictionary<string, RewardHistory> rewards = new Dictionary<string, RewardHistory>();
        }

        private const string FileName = "RewardState.json";

        [Inject]
        public RewardItemConfigModel rewardItemConfigModel { get; set; }

        private State state;

        private State Current
        {
            get { return state ?? (state = StateFile.Load<State>(FileName)); }
        }

        /// <summary>Records one collection of a reward's prize, now.</summary>
        public void ClaimReward(string rewardConfigId, string rewardItemId)
        {
            RewardHistory history = History(rewardConfigId);
            history.indices.Add(rewardItemConfigModel.GetRewardItems(rewardConfigId).FindIndex(r => r.id == rewardItemId));
            history.lastClaim = DateTime.Now;
            StateFile.Save(FileName, Current);
        }

        public List<int> GetRewardIndexHistory(string rewardConfigId)
        {
            return new List<int>(History(rewardConfigId).indices);
        }

        /// <summary>When the reward was last collected; DateTime.MinValue when never.</summary>
        public DateTime GetLastClaimTime(string rewardConfigId)
        {
            return History(rewardConfigId).lastClaim;
        }

        private RewardHistory History(string rewardConfigId)
        {
            RewardHistory history;
            if (!Current.rewards.TryGetValue(rewardConfigId, out history))
            {
                history = new RewardHistory();
                Current.rewards[rewardConfigId] = history;
            }
            return history;
        }
    }
}
