// The player's map state: unlocked item groups, the levels where prompts were shown, tutorials seen, daily
// videos and promotions, free revives used; kept in MapState.json in the data folder.
using System.Collections.Generic;
using UnityEngine;
using TabTale;

/// <summary>
/// Player map state, read from its file on first use and cached. Every setter writes the whole
/// state back at once, so a change persists even if the game stops right after.
/// </summary>
public class MapStateModel
{
    /// <summary>
    /// Serialized shape of the state file. Its field names are the keys stored on disk.
    /// </summary>
    private class State
    {
        public List<string> unlocked = new List<string>();
        public List<int> fbShowedAtLevels = new List<int>();
        public List<int> rateUsShowedAtLevels = new List<int>();
        public List<int> promotingPurchasingShowedAtLevels = new List<int>();
        public List<string> freeReviveUsedInLevels = new List<string>();
        public bool introVideoShowed;
        public bool promotingPurchasShowedOnce;
        public int promotionCostumeCallCounter;
        /// <summary>
        /// -1 means no day recorded yet; it never equals a real day of the year (1 to 366).
        /// </summary>
        public int dayPromotionCostumeShown = -1;
        public int dayEdgarVideoWatched = -1;
        public bool lifesOnMapTutorialShown;
        public bool mysteryBoxTutorialShown;
        public bool tutorialFirstEventShown;
        public bool tutorialFirstPowerupUpgradeShown;
        public bool tutorialLivesInGameShown;
    }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

    private State state;

    private const string FileName = "MapState.json";

    private State Current
    {
        // The first access loads the file and caches the result. Every other member goes through
        // this property, so reads and writes share one State object.
        get { return state ?? (state = StateFile.Load<State>(FileName)); }
    }

    private void Save()
    {
        // Writes every field, not just the one that changed.
        StateFile.Save(FileName, Current);
    }

    /// <summary>
    /// The number, counted from 1, of the furthest level won (with at least one star) on the Default map; 0 when
    /// none.
    /// </summary>
    public int IndexOfLastLevelFinish()
    {
        List<string> levelNames = mapConfigModel.GetMapConfigById("Default").levelNames;
        // Walks from the last level backwards and stops at the first one with stars, so gaps below
        // it don't matter. With levels [L1, L2, L3] where only L2 has stars, i = 1 and the result
        // is 2.
        for (int i = levelNames.Count - 1; i >= 0; i--)
        {
            if (levelStateModel.GetLevelProgress(levelNames[i], Game.LevelProgress.LEVEL_STARS).value > 0)
            {
                return i + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Lives are spent from the configured level number on (1-based).
    /// </summary>
    public bool isEnergySystemEnabled(int levelNumber)
    {
        // With EnergyEnabledAfterLevel set to 5, levels 5 and up return true and level 4 returns
        // false. A missing key gives 0, so every level from 0 up returns true.
        return levelNumber >= generalParameterConfigModel.GetInt("EnergyEnabledAfterLevel", 0);
    }

    public bool ItemIsUnlocked(string id)
    {
        return Current.unlocked.Contains(id);
    }

    public void AddToUnlocked(string id)
    {
        // Adding an id that is already there changes nothing and skips the write.
        if (!Current.unlocked.Contains(id))
        {
            Current.unlocked.Add(id);
            Save();
        }
    }

    public bool FBShowedAtLevel(int levelIndex)
    {
        return Current.fbShowedAtLevels.Contains(levelIndex);
    }

    public void AddLevelIndexWhereFBookShowed(int levelIndex)
    {
        AddLevelIndex(Current.fbShowedAtLevels, levelIndex);
    }

    public bool RateUsShowedAtLevel(int levelIndex)
    {
        return Current.rateUsShowedAtLevels.Contains(levelIndex);
    }

    public void AddLevelIndexWhereRateUsShowed(int levelIndex)
    {
        AddLevelIndex(Current.rateUsShowedAtLevels, levelIndex);
    }

    public bool PromotingPurchasingShowedAtLevel(int levelIndex)
    {
        return Current.promotingPurchasingShowedAtLevels.Contains(levelIndex);
    }

    public void AddLevelIndexWherePromotingPurchasingShowed(int levelIndex)
    {
        AddLevelIndex(Current.promotingPurchasingShowedAtLevels, levelIndex);
    }

    /// <summary>
    /// Shared by the three per-level prompt lists. A level index is stored at most once, and the
    /// file is written only when one is added.
    /// </summary>
    private void AddLevelIndex(List<int> levelIndices, int levelIndex)
    {
        if (!levelIndices.Contains(levelIndex))
        {
            levelIndices.Add(levelIndex);
            Save();
        }
    }

    public bool IntroVideoIsDisplayed()
    {
        return Current.introVideoShowed;
    }

    public void SetIntroVideoIsShowed(bool showed)
    {
        // Saves even when the value is unchanged.
        Current.introVideoShowed = showed;
        Save();
    }

    /// <summary>
    /// True once the sale popup has been shown in this game (it shows at most once).
    /// </summary>
    public bool ShowPromotingPurchasOnePerGame()
    {
        return Current.promotingPurchasShowedOnce;
    }

    public void SetPromotingPurchasIsShowedOnce(bool showed)
    {
        Current.promotingPurchasShowedOnce = showed;
        Save();
    }

    public int getPromotionCostumeCallCounter()
    {
        return Current.promotionCostumeCallCounter;
    }

    public void incPromotionCostumeCallCounter()
    {
        // Each call adds one and saves at once.
        Current.promotionCostumeCallCounter++;
        Save();
    }

    public void resetPromotionCostumeCallCounter()
    {
        // Sets the count back to zero and saves.
        Current.promotionCostumeCallCounter = 0;
        Save();
    }

    public bool isPromotionCostumeShownToday(int dayOfYear)
    {
        // Compares with the single stored day only; setDayPromotionCostumeShown overwrites that
        // day.
        return Current.dayPromotionCostumeShown == dayOfYear;
    }

    public void setDayPromotionCostumeShown(int dayOfYear)
    {
        Current.dayPromotionCostumeShown = dayOfYear;
        Save();
    }

    public bool isEdgarVideoUsedToday(int dayOfYear)
    {
        return Current.dayEdgarVideoWatched == dayOfYear;
    }

    public void setDayEdgarVideoWatched(int dayOfYear)
    {
        Current.dayEdgarVideoWatched = dayOfYear;
        Save();
    }

    public bool IsFreeReviveUsedInLevel(string levelId)
    {
        return Current.freeReviveUsedInLevels.Contains(levelId);
    }

    public void UseFreeReviveOnLevel(string levelId)
    {
        // Marks the level's free revive as spent. No member here removes a level from this list.
        if (!Current.freeReviveUsedInLevels.Contains(levelId))
        {
            Current.freeReviveUsedInLevels.Add(levelId);
            Save();
        }
    }

    public bool IsLifesOnMapTutorialShown()
    {
        return Current.lifesOnMapTutorialShown;
    }

    public void SetLifesOnMapTutorial()
    {
        // This flag and the other tutorial flags below can only be set to true here; no member
        // clears them.
        Current.lifesOnMapTutorialShown = true;
        Save();
    }

    public bool IsMysteryBoxTutorialShown()
    {
        return Current.mysteryBoxTutorialShown;
    }

    public void SetMysteryBoxTutorial()
    {
        Current.mysteryBoxTutorialShown = true;
        Save();
    }

    public bool IsTutorialFirstEventShown()
    {
        return Current.tutorialFirstEventShown;
    }

    public void SetTutorialFirstEventShown()
    {
        Current.tutorialFirstEventShown = true;
        Save();
    }

    public bool IsTutorialFirstPowerupUpgradeShown()
    {
        return Current.tutorialFirstPowerupUpgradeShown;
    }

    public void SetTutorialFirstPowerupUpgradeShown()
    {
        Current.tutorialFirstPowerupUpgradeShown = true;
        Save();
    }

    public bool IsTutorialLivesInGameShown()
    {
        return Current.tutorialLivesInGameShown;
    }

    public void SetTutorialLivesInGameShown()
    {
        Current.tutorialLivesInGameShown = true;
        Save();
    }
}
