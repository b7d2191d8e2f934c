// Replacement for the publisher SDK's achievement manager: the progress of each achievement, complete once
// it reaches the steps of its row in the achievements table (src/Resources/Config/AchievementsConfigData.json,
// 1 step when it has none), kept in Achievements.json in the data folder. Completions go to the log.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public class AchievementManager
    {
        private class State
        {
            public Dictionary<string, int> progress = new Dictionary<string, int>();
            public List<string> completed = new List<string>();
        }

        private const string FileName = "Achievements.json";

        [Inject]
        public AchievementsConfigModel achievementsConfigModel { get; set; }

        private State state;

        private State Current
        {
            get { return state ?? (state = StateFile.Load<State>(FileName)); }
        }

        public void IncreaseProgress(string achievementId, int steps)
        {
            if (Current.completed.Contains(achievementId))
            {
                return;
            }
            int progress;
            Current.progress.TryGetValue(achievementId, out progress);
            Current.progress[achievementId] = progress + steps;
            AchievementsConfigData achievement = achievementsConfigModel.GetConfig(achievementId);
            if (progress + steps >= (achievement == null ? 1 : achievement.steps))
            {
                Complete(achievementId);
                return;
            }
            StateFile.Save(FileName, Current);
        }

        public void Complete(string achievementId)
        {
            if (Current.completed.Contains(achievementId))
            {
                return;
            }
            Current.completed.Add(achievementId);
            StateFile.Save(FileName, Current);
            Debug.Log("Achievement completed: " + achievementId);
        }
    }
}
