// Replacement for the publisher SDK's match state: the match being played (its level, score, progress
// values and currency earned), kept in MatchState.json in the data folder. Ending a match saves its progress
// values in the progress state, keeps the level's result in the level state and records a win
// (FirstWinInLevelSignal on the first win in a level).
using System;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public enum MatchStatus
    {
        Ready,
        Playing,
        Pause,
        Won,
        Lost
    }

    public class MatchStateData
    {
        public string levelId = "";
        public MatchStatus status;
        public int score;
        public List<GameElementData> progress = new List<GameElementData>();
        // Progress keys whose saved value is the highest reached rather than the latest.
        public List<string> keepHighest = new List<string>();
        public List<GameElementData> currencyEarned = new List<GameElementData>();
    }

    public class MatchStateModel
    {
        private const string FileName = "MatchState.json";

        [Inject]
        public ProgressStateModel progressStateModel { get; set; }

        [Inject]
        public FirstWinInLevelSignal firstWinInLevelSignal { get; set; }

        [Inject]
        public LevelStateModel levelStateModel { get; set; }

        private MatchStateData match;

        private MatchStateData Current
        {
            get { return match ?? (match = StateFile.Load<MatchStateData>(FileName)); }
        }

        public void StartMatchInLevel(string levelId)
        {
            match = new MatchStateData { levelId = levelId, status = MatchStatus.Playing };
            StateFile.Save(FileName, match);
        }

        /// <summary>The level id of the current (or last) match.</summary>
        public string GetLevel()
        {
            return Current.levelId;
        }

        public void SetScore(int score)
        {
            Current.score = score;
            StateFile.Save(FileName, Current);
        }

        public void SetProgress(Enum key, int value, bool keepHighest)
        {
            string name = key.ToString();
            Current.progress.RemoveAll(p => p.key == name);
            Current.progress.Add(new GameElementData(GameElementType.State, name, value));
            Current.keepHighest.Remove(name);
            if (keepHighest)
            {
                Current.keepHighest.Add(name);
            }
            StateFile.Save(FileName, Current);
        }

        public void IncreaseCurrencyEarned(Currency currency, int amount)
        {
            GameElementData earned = Current.currencyEarned.FirstOrDefault(c => c.key == currency.ToString());
            if (earned == null)
            {
                earned = new GameElementData(GameElementType.Currency, currency.ToString(), 0);
                Current.currencyEarned.Add(earned);
            }
            earned.value += amount;
            StateFile.Save(FileName, Current);
        }

        public void EndMatch(MatchStatus status)
        {
            MatchStateData ended = Current;
            ended.status = status;
            StateFile.Save(FileName, ended);
            foreach (GameElementData progress in ended.progress)
            {
                progressStateModel.SetProgress(progress.key, progress.value, ended.keepHighest.Contains(progress.key));
            }
            KeepLevelResult(ended);
            bool firstWin = status == MatchStatus.Won && progressStateModel.SetLevelWon(ended.levelId);
            if (firstWin)
            {
                int levelNumber;
                int.TryParse(ended.levelId, out levelNumber);
                firstWinInLevelSignal.Dispatch(levelNumber);
            }
        }

        // The best score, how the match ended, and each progress value (the highest where so flagged).
        private void KeepLevelResult(MatchStateData ended)
        {
            LevelStateData level = levelStateModel.GetLevel(ended.levelId);
            level.score = Math.Max(level.score, ended.score);
            level.status = ended.status;
            foreach (GameElementData progress in ended.progress)
            {
                GameElementData kept = level.progress.FirstOrDefault(p => p.key == progress.key);
                if (kept == null)
                {
                    level.progress.Add(new GameElementData(GameElementType.State, progress.key, progress.value));
                }
                else
                {
                    kept.value = ended.keepHighest.Contains(progress.key) ? Math.Max(kept.value, progress.value) : progress.value;
                }
            }
            levelStateModel.SetLevel(level);
        }
    }
}
