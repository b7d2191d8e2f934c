// Replacement for the publisher SDK's progress state: the player's progress values (collectibles won,
// best level score and stars) and the levels won, kept in ProgressState.json in the data folder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public class ProgressStateModel
    {
        private class State
        {
            public List<GameElementData> progress = new List<GameElementData>();
            public List<string> wonLevels = new List<string>();
            public int maxLevel;
        }

        private const string FileName = "ProgressState.json";

        private State state;

        private State Current
        {
            get { return state ?? (state = StateFile.Load<State>(FileName)); }
        }

        /// <summary>One progress value; 0 when the player has none yet.</summary>
        public GameElementData GetProgress(string key)
        {
            GameElementData progress = Current.progress.FirstOrDefault(p => p.key == key);
            return new GameElementData(GameElementType.State, key, progress == null ? 0 : progress.value);
        }

        /// <summary>The highest level number won (level ids are numbers); 0 before the first win.</summary>
        public int GetMaxLevel()
        {
            return Current.maxLevel;
        }

        public void IncreaseProgress(string key, int amount)
        {
            Entry(key).value += amount;
            StateFile.Save(FileName, Current);
        }

        /// <summary>Sets a progress value; with keepHighest a lower value leaves the saved one.</summary>
        public void SetProgress(string key, int value, bool keepHighest)
        {
            GameElementData progress = Entry(key);
            progress.value = keepHighest ? Math.Max(progress.value, value) : value;
            StateFile.Save(FileName, Current);
        }

        /// <summary>Records a won level; true when it is the first win in that level.</summary>
        public bool SetLevelWon(string levelId)
        {
            if (Current.wonLevels.Contains(levelId))
            {
                return false;
            }
            Current.wonLevels.Add(levelId);
            int levelNumber;
            if (int.TryParse(levelId, out levelNumber))
            {
                Current.maxLevel = Math.Max(Current.maxLevel, levelNumber);
            }
            StateFile.Save(FileName, Current);
            return true;
        }

        private GameElementData Entry(string key)
        {
            GameElementData progress = Current.progress.FirstOrDefault(p => p.key == key);
            if (progress == null)
            {
                progress = new GameElementData(GameElementType.State, key, 0);
                Current.progress.Add(progress);
            }
            return progress;
        }
    }
}
