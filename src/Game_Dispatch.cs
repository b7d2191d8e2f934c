/*
 * Handles the gameplay signals and turns them into changes to score, stars, coins, pause, revive
 * and navigation. OnIncreaseScore drives star progress and wins by meals. OnReturnToMap, OnRestart
 * and OnLevelRetry close the match, then either leave for the map or outro or reload the level,
 * which for restart and retry may follow an interstitial ad. The utility methods compute coin
 * totals and save the event score.
 */
using UnityEngine;
using Assets.Scripts.Game.Lasagna.Signals;
using System.Runtime.Serialization.Formatters;
using Assets.Scripts.Game.Lasagna;
using TabTale;
using TabTale.Publishing;

public partial class Game
{
    #region ADDITIONAL_DISPATCH
    
    #endregion

    #region DISPATCH
    /// <summary>
    /// The end of the briefing is what starts the level clock.
    /// </summary>
    void OnBriefingFinished()
	{
        StartGamePlay();
	}

	/// <summary>
	/// Each meal adds `amount` to the meal count and `amount` times `scoreByMeal` to the score. For
	/// example, 1 meal at 100 per meal adds 1 and 100. Outside event mode, the meal count is capped
	/// at `maxScore`; at most one star is awarded per call; and reaching `maxScore` with the mode's
	/// requirement met wins the level.
	/// </summary>
	void OnIncreaseScore( int amount )
	{
        mealsEaten += amount;
        score += amount * generalParameterConfig.GetInt("scoreByMeal");
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            CheckScoreInEndlessMode();
        }
        else
        {
            if (mealsEaten > levelData.maxScore)
            {
                mealsEaten = levelData.maxScore;
            }
            scoreChanged.Dispatch(score, levelData.maxScore);
            // Stars are won on meals, not points. For example, with the next threshold at 3, the
            // third meal raises `starsEarned`, and the star index advances unless it is already at
            // `maxStars`.
            if (!lastStarReached() && mealsEaten >= getPointsUntilNextStar())
            {
                levelData.starsEarned++;
                if (!lastStarReached())
                {
                    levelData.currentStarIndex++;
                }
                starEarned.Dispatch();
            }
            
            if (levelRequirementsMet() && mealsEaten >= levelData.maxScore)
            {
                WinMassive();
            }
        }
    }

    /// <summary>
    /// The event score for this level is the raw meal count, not the points score. It is sent with
    /// the prize target, and the level is won once the saved and current scores together reach that
    /// target.
    /// </summary>
    private void CheckScoreInEndlessMode()
    {
        eventScoreEarnedInLevel = mealsEaten;

        scoreChanged.Dispatch(eventScoreEarnedInLevel, eventMaxPrize);
       
        if (levelRequirementsMet())
        {
            WinMassive();
        }
    }

	void OnCaught()
	{
		FailCaught();
	}

    /// <summary>
    /// NEXT_LEVEL commits score and coins and reports the win. QUIT marks the match Lost. Any other
    /// reason is logged as unexpected unless the match is already Lost, then marked Lost. The time
    /// scale is restored before leaving, since a pause sets it to 0.
    /// </summary>
    void OnReturnToMap(GoToMap.ReasonForLeavingLevel reason)
    {
        bool goToOutro = false;
        if (reason == GoToMap.ReasonForLeavingLevel.NEXT_LEVEL)
        {
            UpdateMatchScoreAndProgerss();
			ReportWinToAnalytics();
            if (level.id == LASTLEVEL_WIN_OUTRO.ToString())
			{
                goToOutro = true;
			}
        }
        else if (reason == GoToMap.ReasonForLeavingLevel.QUIT)
        {
            SwitchMatchStatus(MatchStatus.Lost);
        }
        else
        {
		    if (matchStatus != MatchStatus.Lost )
		    {
				Debug.Log ("SUSPISIOS CASE, INVESTIGATE "+matchStatus.ToString()+" reason: "+reason.ToString());			
				crashTools.AddBreadCrumb("Game_ReturnToMap_Suspisios_Case_"+matchStatus.ToString()+"_"+reason.ToString());
		    }
		    SwitchMatchStatus(MatchStatus.Lost);
        }

        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }


        matchStateModel.EndMatch(matchStatus);

        if (!goToOutro)
        {
            LevelLoader.LoadMap();
        }
        else
        {
            outroIn.Dispatch();
        }
    }

    public void UpdateMatchScoreAndProgerss()
    {
        matchStateModel.SetScore(score);
        matchStateModel.SetProgress(LevelProgress.LEVEL_SCORE, score, true);
        // For example, with tiers of 10, 20 and 30, a previous best of 1 star pays 10 and 3 stars
        // now pays 60, so 50 star coins are paid plus the coins dropped this level.
        int prevStarsSoftReward = CalculateEarnedSoftCurrency(levelStateModel.GetLevelProgress(level.id, LevelProgress.LEVEL_STARS).value);
        int currentStarsSoftReward = CalculateEarnedSoftCurrency(levelData.currentStarIndex);
        // Pays only the star bonus not already paid on earlier attempts, plus coins dropped this
        // level. The star difference is floored at 0 when fewer stars are earned this time.
        int softRewardToApply = Mathf.Max(0, currentStarsSoftReward - prevStarsSoftReward) + softCurrencyCollectedInLevel;
        matchStateModel.SetProgress(LevelProgress.LEVEL_STARS, levelData.currentStarIndex, true);
		currencyStateModel.IncreaseCurrency( TabTale.Currency.SOFT, softRewardToApply );
		currencyStateChanged.Dispatch();
    }

	/// <summary>
	/// Only completed feedings count. A roll from 1 to 100 decides the coin drop: with chances of
	/// 25 and 5, rolls 1 to 70 drop nothing, 71 to 95 drop the first amount and 96 to 100 the
	/// second. CostumeGangster and CoinDoubler each double the drop, up to four times.
	/// </summary>
	void OnFeedingEnded( Patron patron, bool feedCycleFinished )
	{
		if (feedCycleFinished)  
        {
	        soundManager.PlaySound(CustomSoundMapping.Map.GarfieldEats, SoundLayer.Main, false);

            int roll = UnityEngine.Random.Range(1, 101);
            int softRewardAmount = 0;
            int highChance = 100 - cahnceForSoftDropInLevelFirst - cahnceForSoftDropInLevelSecond;
            int midChance = highChance + cahnceForSoftDropInLevelFirst;
            int lowChance = 100 - cahnceForSoftDropInLevelSecond;
            if (roll > highChance && roll <= midChance)
            {
                softRewardAmount = softDropInLevelFirst;
            }
            if (roll > lowChance && roll <= 100)
            {
                softRewardAmount = softDropInLevelSecond;
            }
            if (softRewardAmount > 0)
            {
                if (inventoryStateModel.ItemInUse("CostumeGangster"))
                {
                    softRewardAmount *= 2;
                }
                if (inventoryStateModel.HasItem("CoinDoubler"))
                {
                    softRewardAmount *= 2;
                }
                softCurrencyCollectedInLevel = softCurrencyCollectedInLevel + softRewardAmount;
                levelDropSoftCurrency.Dispatch(patron, softRewardAmount);
            }
            // In hunger modes each meal refills the countdown by `hungerDecreasePerMeal`, doubled
            // for double-point patrons, and capped at `levelTotalTime`. For example, 4 per meal
            // from a double-point patron adds 8.
            if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || level.gameMode == GameDefinitions.GameModes.EVENT_MODE )
            {
                float points = (patron.config.doublePoints ? 2 : 1);
                levelTimeLeft+= (levelData.config.hungerDecreasePerMeal * points);
                if (levelTimeLeft > levelTotalTime)
                {
                    levelTimeLeft = levelTotalTime;
                }
            }
        }
    }
	/// <summary>
	/// A restart after a win commits the score and coins and ends the match as Won, then starts a
	/// new match in the same level. The reload listener is added before RequestAd so an
	/// interstitial's completion can trigger it.
	/// </summary>
	void OnRestart()
	{
        interstitialDoneSignal.AddListener(LoadLevelAfterAd);
        UpdateMatchScoreAndProgerss();
        matchStateModel.EndMatch(MatchStatus.Won);
        RequestAd();
        matchStateModel.StartMatchInLevel(level.id);
        ReportWinToAnalytics();
    }

	/// <summary>
	/// A retry ends the match as Lost without committing score or coins, then reloads the same
	/// level, possibly after an interstitial.
	/// </summary>
	void OnLevelRetry()
	{
        interstitialDoneSignal.AddListener(LoadLevelAfterAd);
        matchStateModel.EndMatch(MatchStatus.Lost);
        RequestAd();
        matchStateModel.StartMatchInLevel(level.id);
    }

    /// <summary>
    /// With no interstitial due, the pending listener is removed and the level loads at once.
    /// Otherwise loading waits for `interstitialDoneSignal`.
    /// </summary>
    private void RequestAd()
    {
        if (interstitialChecker.ShouldDisplayInterstitial())
        {
            requestInterstitialSignal.Dispatch();
        }
        else
        {
            interstitialDoneSignal.RemoveListener(LoadLevelAfterAd);
            LevelLoader.LoadLevel();
        }
    }

    private void LoadLevelAfterAd(LocationResult result)
    {
        // The listener removes itself first, so it reloads the level only once per request.
        interstitialDoneSignal.RemoveListener(LoadLevelAfterAd);
        LevelLoader.LoadLevel();
    }

    /// <summary>
    /// Pausing takes GameplayUpdater off the chain and sets the time scale to 0, which freezes
    /// every deltaTime-based countdown. Resuming restores both, and the name check prevents a
    /// duplicate updater.
    /// </summary>
    void OnLevelTogglePause( bool pause )
	{
		if( pause )
		{
			updater -= GameplayUpdater;
            SwitchMatchStatus(MatchStatus.Pause);
            Time.timeScale = 0;
		    isPaused = true;
		}
		else
		{
		    SwitchMatchStatus(MatchStatus.Playing); 
		    Time.timeScale = 1;
		    isPaused = false;
			SubscribeGameplayUpdaterIfUnsubscribed();
		}
	}

    /// <summary>
    /// Adds the bonus seconds to both the float and the HUD time, capped at the total time. For
    /// example, with 0 left, a total of 60 and a bonus of 20, 20 seconds remain. The mode
    /// objectives are then re-armed and play resumes in PLAYING with the match status unchanged.
    /// </summary>
    void OnReviveSuccess( int additionalTimeRevive )
	{
        numberOfRevivesUsed++;
        reviveRVwatch = true;
		levelTimeLeft += additionalTimeRevive;
		levelData.currentTime += additionalTimeRevive;

		if (levelTimeLeft > levelTotalTime) 
		{
			levelTimeLeft = levelTotalTime;
			// Sets the HUD value to the total so it matches levelTimeLeft after this clamp.
			levelData.currentTime = (int) levelTotalTime;
		}

		soundManager.PlaySound (CustomSoundMapping.Map.Revive, SoundLayer.Main, false);

		CheckObjectivesAndResetIfNecessary ();
        SubscribeGameplayUpdaterIfUnsubscribed();
        
		SwitchState(State.PLAYING);
	}

    /// <summary>
    /// Maps the popup reason back to an end cause and fails the level for good. UNDEFINED matches
    /// no case and fails nothing here.
    /// </summary>
    void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {
        switch (reason)
        {
            case ModalPopupRevive.ReasonForRevive.CAUGHT:
                FailLevelIrrevocably(LevelEndCause.FAIL_CAUGHT);
                break;

            case ModalPopupRevive.ReasonForRevive.LEVEL_TIME_OUT:
                FailLevelIrrevocably(LevelEndCause.FAIL_TIME_OUT);
                break;

            case ModalPopupRevive.ReasonForRevive.OBJECTIVE_FAILED:
                FailLevelIrrevocably(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
                break;
        }

        // The `odie` object, when present, is destroyed after the failure has been handled.
        if (odie != null)
        {
            GameObject.Destroy(odie.gameObject);
        }

    }
	
	void OnPowerUpStarted(Powerup pow)
	{
	}
	
	void OnPowerUpFinished(Powerup pow)
	{
	}
	
    void OnPatronStartedBlinking(Patron patron)
    {
        numPatronsBlinking++;
    }
	
	/// <summary>
	/// Removes the patron's transform from `allPatrons`. Losing the last patron ends the level.
	/// </summary>
	void OnPatronLeft(Patron patron)
	{        
		allPatrons.Remove(patron.transform);        
        decreaseBlinkingPatrons();

		if (allPatrons.Count < 1)//All patrons have left
		{
            FinishLevelAllPatronsLeft();
		}
    }
	
    void OnIncreaseBonusScore(int bonus)
    {
        colectedBonusScore += bonus;
    }
    /// <summary>
    /// Only a switch to ANGRY earns the bonus. It is routed through `increaseBonusScore`, which
    /// OnIncreaseBonusScore adds to the total.
    /// </summary>
    void OnPatronSwitchMood(PatronConfigData.Mood mood, Patron patron)
    {
        if(mood == PatronConfigData.Mood.ANGRY)
        {
            increaseBonusScore.Dispatch(generalParameterConfig.GetInt("scoreByAngeredPatron"));
        }
    }
    /// <summary>
    /// The flag is cleared on each setup, so only MAIN and ANGER tutorial levels skip the
    /// remaining-time bonus. SUMMON_TOM grants tutorial tokens instead.
    /// </summary>
    void OnSetupTutorialInLevel(LevelConfigData levelConfData)
    {
        ignoreIncreaseBonusScoreForRemainingTime = false;
        switch (levelConfData.tutorialType)
        {
            case TutorialLevel.TutorialLevelType.MAIN:
                ignoreIncreaseBonusScoreForRemainingTime = true;
                break;
            case TutorialLevel.TutorialLevelType.ANGER:
                ignoreIncreaseBonusScoreForRemainingTime = true;
                break;
            case TutorialLevel.TutorialLevelType.SUMMON_TOM:
                itemServices.AddTomTokensForTutorial();
                break;
            default:
                break;
        }
    }
    #endregion

    #region UTILITIES
    /// <summary>
    /// Returns one roll from 1 to `numberOfVariations` per fixed frame. For example, 3 gives 1, 2
    /// or 3. Later calls in the same fixed frame, including right after InitializeLevel resets both
    /// counters to 0, return the cached roll whatever their argument.
    /// </summary>
    public int randomForThisFrame(int numberOfVariations)
	{
		if (frameCounter != lastRandomFrame)
		{
			lastRandom = UnityEngine.Random.Range (1, numberOfVariations + 1);
			lastRandomFrame = frameCounter;
			return lastRandom;
		}
		return lastRandom;	
	}
    /// <summary>
    /// For example, a previous best of 1 star pays 10 and 2 stars now pays 30, a difference of 20.
    /// Adding 15 dropped coins gives 35, which CoinDoubler doubles to 70.
    /// </summary>
    public int GetTotalCoinsEarnedInLevel()
    {
        TabTale.GameElementData levelProgress = levelStateModel.GetLevelProgress(level.id, LevelProgress.LEVEL_STARS);
        int prevStarsSoftReward = CalculateEarnedSoftCurrency(levelProgress.value);
        int currentStarsSoftReward = CalculateEarnedSoftCurrency(levelData.currentStarIndex);
        int softRewardToApply = currentStarsSoftReward - prevStarsSoftReward;
        // Like UpdateMatchScoreAndProgerss, the star difference is floored at 0; unlike it, the
        // doubler is applied to the whole total.
        if (softRewardToApply < 0)
        {
            softRewardToApply = 0;
        }
        int totalCoinsCollected = softCurrencyCollectedInLevel + softRewardToApply;
        if (inventoryStateModel.HasItem("CoinDoubler"))
        {
            totalCoinsCollected = 2 * totalCoinsCollected;
        }
		return totalCoinsCollected;
    }
    /// <summary>
    /// Stores the sum of the saved score and this level's score. For example, 120 saved plus 35
    /// earned stores 155 for the current event.
    /// </summary>
    private void SaveEventModeProgress()
    {
        int totalEventScore = eventScoreEarnedInLevel + eventScoreEarnedTillNow;
        DevDebug.Log("<color=yello>Old event Score: "+eventScoreEarnedTillNow+ "</color>");
        DevDebug.Log("<color=yello>New Event Score: " + totalEventScore + "</color>");
        eventSystemService.UpdateEventScore(currentEventData.id, totalEventScore);
    }
    #endregion
	
}
