// Replacement for the publisher SDK's level state: the saved result of each level played (best score, how
// its last match ended, its progress values such as stars), kept in LevelState.json in the data folder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public class LevelStateData
    {
        public string id;
        public int score;
        public MatchStatus status;
        public List<GameElementData> progress = new List<GameElementData>();
    }

    public class LevelStateModel
    {
        private const string FileName = "LevelState.json";

        private List<LevelStateData> levels;

        private List<LevelStateData> Levels
        {
            get { return levels ?? (levels = StateFile.Load<List<LevelStateData>>(FileName)); }
        }

        /// <summary>The level's saved state; a level never played gives an empty state.</summary>
        public LevelStateData GetLevel(string id)
        {
            return Levels.FirstOrDefault(l => l.id == id) ?? new LevelStateData { id = id };
        }

        /// <summary>One progress value of a level, e.g. its stars; 0 when the level has none yet.</summary>
        public GameElementData GetLevelProgress(string id, Enum progress)
        {
            string key = progress.ToString();
            return GetLevel(id).progress.FirstOrDefault(p => p.key == key) ?? new GameElementData(GameElementType.State, key, 0);
        }

        public void SetLevel(LevelStateData level)
        {
            Levels.RemoveAll(l => l.id == level.id);
            Levels.Add(level);
            StateFile.Save(FileName, Levels);
        }
    }
}
