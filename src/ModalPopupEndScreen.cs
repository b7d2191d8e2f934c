/*
 * Runs the end-of-level modal. When the end-screen-started signal arrives with the reason the
 * level ended, the code fills in the win or lose content from map and level config and starts the
 * in animation. On a win, the updater delegate then runs one phase per frame: it counts up the
 * score, lights the earned stars one at a time, and then counts up coins. Each phase removes
 * itself from the updater and adds the next phase. Buttons and the back key store an
 * ActionAfterAnimOut and trigger the out animation. When the out animation finishes, the modal
 * closes, the win state is reset and the stored action is sent as a map, restart or retry signal.
 */
using System.Diagnostics;
using TabTale;
using TabTale.Published;
using TabTale.Publishing;
using UBER;
using UnityEngine;
using UnityEngine.UI;

public class ModalPopupEndScreen : BaseModalView, IBackButtonListener
{
    public GameObject winTopPart;
    public Image winStar1;
    public ParticleSystem fxStar1;
    public Image winStar2;
    public ParticleSystem fxStar2;
    public Image winStar3;
    public ParticleSystem fxStar3;
    public Image winLights;
    public Text winScore;
    public Sprite starOn;
    public Sprite starOff;
    public GameObject loseTopPart;
    public Text loseTitle;
    public Text winTitle;
    public Text loseObjective1Text;
    public Image loseObjective1CheckmarkImage;
    public Text loseObjective2Text;
    public Image loseObjective2CheckmarkImage;
    public Sprite yesCheckmark;
    public Sprite noCheckmark;
    public Text earnedCoinsText;
    public Image mainWinImage;
    public Image mainLoseImage;
    public LevelFriendsLeaderboardView levelFriendsLeaderboardView;
    public NotConnectedPart notConnectedPart;
    public RectTransform bottomPart;
    public Text inviteFriendsText;
    public Text connectText;

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public EndScreenAnimationOutFinished endScreenAnimationOutFinished { get; set; }

    [Inject]
    public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }

    [Inject]
    public EndScreenModalStarted endScreenModalStarted { get; set; }

    [Inject]
    public GoToMap goToMap { get; set; }

    [Inject]
    public LevelRestart levelRestart { get; set; }

    [Inject]
    public LevelRetry levelRetry { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public MatchStateModel matchStateModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public EnergySystemService energySystemService { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public ModelSyncCompletedSignal completeModalSyncSignal { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public ISocialService socialService { get; set; }

    [Inject]
    public ProgressStateModel progressState { get; set; }

    [Inject]
    public LeaderboardConfigModel leaderboardConfigModel { get; set; }

    [Inject]
    public RequestInterstitialSignal requestInterstitialSignal { get; set; }

    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { get; set; }

    [Inject]
    public ICrashTools crashTools { get; set; }

    /// <summary>
    /// Fetched from this GameObject the first time the modal starts, then reused.
    /// </summary>
    private Animator animator;
    /// <summary>
    /// Stays NONE until a button or the back key sets it; with NONE, the out-animation handler
    /// sends no signal.
    /// </summary>
    private ActionAfterAnimOut action;
    /// <summary>
    /// Multicast delegate that Update invokes every frame; the count-up and star phases add and
    /// remove themselves here.
    /// </summary>
    private Updater updater;

    //winTopPart variables
    private Vector3 scaleUpFiftyPct = new Vector3(1.5f, 1.5f, 1.5f);
    /// <summary>
    /// Size of unlit stars and of every star after a reset; lit stars are set to scaleUpFiftyPct,
    /// which is 1.5.
    /// </summary>
    private Vector3 localDefaultScale = new Vector3(1.8f, 1.8f, 1.8f);
    private float currentScoreCounter = 1;
    /// <summary>
    /// In seconds; both the score count-up and the coin count-up use this, so each takes about one
    /// second.
    /// </summary>
    private float scoreCounterDuration = 1.0f; //how much time do we want to count to intended number of stars
    /// <summary>
    /// Countdown in seconds before the next star is revealed; it is set to 0.1 before the first
    /// star and 0.2 between later stars.
    /// </summary>
    private float dealyBetweenEnablinStar = 1f; //how much time should be between enabling stars
    /// <summary>
    /// Filled by Translate and used as the prefix of the first objective line, followed by the
    /// target score.
    /// </summary>
    private string goalLabelTranslated = string.Empty;

    private MapConfigData mapConfigData;
    /// <summary>
    /// Position of the current level id in the map's level list; IndexOf gives -1 when the id is
    /// missing, and then the leaderboard is skipped.
    /// </summary>
    private int levelIndex;
    private int localScore;

    private int scoreCounter = 0;
    private float scoreCounterCurrentTime = 0;

    //Coins 
    private int bonusWinCoinsByStars;
    private int coinsCounter = 0;
    private float currentCoinsCounter = 0;

    /// <summary>
    /// Coins shown in the final count-up: coins collected in the level plus bonusWinCoinsByStars;
    /// ResetVictoryScreen sets it back to 0.
    /// </summary>
    [HideInInspector]
    public float totalSoftCurrencyCollected;
    /// <summary>
    /// Stars reached in this run, read from levelData.currentStarIndex on a win; it controls how
    /// many stars light up.
    /// </summary>
    private int totalEarnedStars;
    private int counterEnabledStars = 0;//number of enabled stars in current frame
    private bool isWin;

    /// <summary>
    /// Only set when the bottom part is hidden; it holds the shrunken height.
    /// </summary>
    private float popupHeight;

    /// <summary>
    /// The choice made by a button or the back key, acted on only after the out animation has
    /// finished.
    /// </summary>
    public enum ActionAfterAnimOut
    {
        NONE,
        NEXT_LEVEL,
        RESTART,
        RETRY,
        EXIT
    }

    /// <summary>
    /// Runs once from Awake; goalLabelTranslated must be set before PrepareEndScreenForSlide builds
    /// the objective text.
    /// </summary>
    private void Translate()
    {
        winTitle.text = GameLocalization.Get("endScreenWinTitle");
        goalLabelTranslated = GameLocalization.Get("endScreenGoalLabel");
        inviteFriendsText.text = GameLocalization.Get("inviteFriendsText");
        connectText.text = GameLocalization.Get("connectText");
    }

    /// <summary>
    /// Subscribes to the modal-started signal in Awake rather than Start, so that subscription is
    /// made during Awake, before Start runs.
    /// </summary>
    override protected void Awake()
    {
        base.Awake();
        endScreenModalStarted.AddListener(OnEndScreenModalStarted);

        Translate();
    }

    private delegate void Updater();

    override protected void Start()
    {
        base.Start();
        // Keeps the delegate non-null, so Update's Invoke still has a target after every animation
        // phase has removed itself.
        updater += Empty;
        endScreenAnimationInFinished.AddListener(OnEndScreenSlideInFinished);
        endScreenAnimationOutFinished.AddListener(OnEndScreenAnimationOutFinished);
        completeModalSyncSignal.AddListener(OnCompleteModalSyncSignal);

        // PlayerPrefs.GetInt returns 0 for a missing key, so the bottom part is also hidden when
        // the social preference was never saved.
        if ((PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0) || Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            bottomPart.gameObject.SetActive(false);
            // The new height comes from the current height minus 480, so each run of this block
            // shrinks the rect again.
            popupHeight = base.gameObject.GetComponent<RectTransform>().GetHeight();
            popupHeight -= 480;
            base.gameObject.GetComponent<RectTransform>().SetHeight(popupHeight);
        }
    }

    /// <summary>
    /// Stops the looping coin sound in case the modal is destroyed during the coin count-up.
    /// </summary>
    override protected void OnDestroy()
    {
        base.OnDestroy();
        soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
        endScreenAnimationInFinished.RemoveListener(OnEndScreenSlideInFinished);
        endScreenModalStarted.RemoveListener(OnEndScreenModalStarted);
        endScreenAnimationOutFinished.RemoveListener(OnEndScreenAnimationOutFinished);
        completeModalSyncSignal.RemoveListener(OnCompleteModalSyncSignal);
    }

    public void SubscribeToBackButtonEvent()
    { }

    public void UnSubscribeFromBackButtonEvent()
    { }

    /// <summary>
    /// A win leads to the next level and a loss leads to exit; the stored action is carried out
    /// once the out animation finishes.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        if (isWin)
        {
            action = ActionAfterAnimOut.NEXT_LEVEL;
        }
        else
        {
            action = ActionAfterAnimOut.EXIT;
        }
        animator.SetTrigger("AnimationOut");
        return true;
    }

    /// <summary>
    /// Chooses win or lose content, picks a random picture for the cause, writes the objective rows
    /// and, on a win, works out stars and bonus coins for the animation phases.
    /// </summary>
    private void PrepareEndScreenForSlide(Game.LevelEndCause levelEndCause)
    {
        // Every cause other than WIN counts as a loss.
        isWin = levelEndCause == Game.LevelEndCause.WIN ? true : false;
        Sprite mainImage = null;

        var mapConfigData = mapConfigModel.GetMapConfigById("Default");

        switch (levelEndCause)
        {
            case Game.LevelEndCause.FAIL_CAUGHT:
                loseTitle.text = GameLocalization.Get("commonLevelEndCauseCaught");
                // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1
                // can be picked.
                mainImage = Resources.Load<Sprite>("Sprites/" + mapConfigData.loseOnBustedImageNames[UnityEngine.Random.Range(0, mapConfigData.loseOnBustedImageNames.Count)]);
                break;
            case Game.LevelEndCause.FAIL_TIME_OUT:
                loseTitle.text = GameLocalization.Get("commonLevelEndCauseTimeOut");
                mainImage = Resources.Load<Sprite>("Sprites/" + mapConfigData.loseOnTimeOutImageNames[UnityEngine.Random.Range(0, mapConfigData.loseOnTimeOutImageNames.Count)]);
                break;
            case Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT:
                loseTitle.text = GameLocalization.Get("commonLevelEndCauseAllPatronsLeft");
                mainImage = Resources.Load<Sprite>("Sprites/" + mapConfigData.loseOnAllPatronsLeftImageNames[UnityEngine.Random.Range(0, mapConfigData.loseOnAllPatronsLeftImageNames.Count)]);
                break;
            case Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
                loseTitle.text = GameLocalization.Get("commonLevelEndCauseObjectiveUnfulfilled");
                mainImage = Resources.Load<Sprite>("Sprites/" + mapConfigData.loseOnObjectiveFailedImageNames[UnityEngine.Random.Range(0, mapConfigData.loseOnObjectiveFailedImageNames.Count)]);
                break;
            // QUIT loads no picture, so mainImage stays null and the lose image is set to null.
            case Game.LevelEndCause.QUIT:
                loseTitle.text = GameLocalization.Get("commonLevelEndCauseQuit");
                break;
        }

        LevelData levelData = Game.game.levelData;
        LevelConfigData levelConfigData = Game.game.level;

        // The stored star count for this level, which chooses the score shown as the goal below.
        var currentLevelProgress = levelStateModel.GetLevelProgress(levelConfigData.id, Game.LevelProgress.LEVEL_STARS);
        var currentStars = currentLevelProgress.value;

        var score = 0;
        // Shows the score for the next star after the stored count; for example, 1 stored star
        // shows twoStarsScore, and 3 stored stars shows levelData.maxScore.
        switch (currentStars)
        {
            case 0:
                score = levelConfigData.oneStarScore;
                break;
            case 1:
                score = levelConfigData.twoStarsScore;
                break;
            case 2:
                score = levelConfigData.threeStarsScore;
                break;
            case 3:
                score = levelData.maxScore;
                break;
        }

        if (isWin)
        {
            // Only a run that reached three stars uses the three-star picture list; every other
            // win count uses the other list.
            switch (levelData.currentStarIndex)
            {
                case 3:
                    mainImage = Resources.Load<Sprite>("Sprites/" + mapConfigData.threeStarWinsImageNames[UnityEngine.Random.Range(0, mapConfigData.threeStarWinsImageNames.Count)]);
                    break;
                default:
                    mainImage = Resources.Load<Sprite>("Sprites/" + mapConfigData.lessThanThreeStarWinsImageNames[UnityEngine.Random.Range(0, mapConfigData.lessThanThreeStarWinsImageNames.Count)]);
                    break;
            }
        }

        //Filling the data on the bottom of the screen
        loseObjective1Text.text = goalLabelTranslated + score;
        // Ticked when Game.game.mealsEaten reaches the goal score; for example, 120 eaten against
        // a goal of 100 shows yesCheckmark.
        loseObjective1CheckmarkImage.sprite = Game.game.mealsEaten >= score ? yesCheckmark : noCheckmark;

        // Event mode hides the goal row, and the else branch below also hides the second objective
        // row.
        if (Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            loseObjective1Text.transform.parent.gameObject.SetActive(false);
        }

        string translationString = string.Empty;
        if (Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
        {
            // The second objective text comes from a table keyed by game mode; the row is shown
            // for every mode except BASIC.
            if (GameDefinitions.objectives.TryGetValue(levelConfigData.gameMode, out translationString))
            {
                loseObjective2Text.text = translationString;

                loseObjective2CheckmarkImage.sprite = Game.game.levelRequirementsMet() ? yesCheckmark : noCheckmark;
                loseObjective2Text.gameObject.transform.parent.gameObject.SetActive(levelConfigData.gameMode != GameDefinitions.GameModes.BASIC);
            }
            else
            {
                // When the mode has no text, the second row keeps whatever text and visibility it
                // already had, and only a log entry and a breadcrumb are written.
                UnityEngine.Debug.LogError("Objective string for given enum is not found!");
                crashTools.AddBreadCrumb("ModalPopupEndScreen_PrepareEndScreenForSlide_Objective_String_Is_Not_Found");
            }
        }
        else
        {
            loseObjective2Text.gameObject.transform.parent.gameObject.SetActive(false);
        }

        if (isWin)
        {
            winTopPart.SetActive(true);
            loseTopPart.SetActive(false);
            // The coin row stays hidden until WaitToEnableStar has revealed the last star.
            earnedCoinsText.gameObject.transform.parent.gameObject.SetActive(false);

            totalEarnedStars = levelData.currentStarIndex;

            localScore = Game.game.score + Game.game.colectedBonusScore;
            int oldCoins = Game.game.CalculateEarnedSoftCurrency(currentStars);
            int newCoins = Game.game.CalculateEarnedSoftCurrency(totalEarnedStars);
            // The bonus is only the extra coins between the stored star count and this run's
            // count; for example, stored 1 and earned 3 gives the coins for 3 minus the coins for
            // 1, and a worse run is clamped to 0.
            bonusWinCoinsByStars = newCoins - oldCoins;
            if (bonusWinCoinsByStars < 0)
            {
                bonusWinCoinsByStars = 0;
            }

            mainWinImage.sprite = mainImage;
            // Placeholder text; QuicklyCountUpScore overwrites it from the first frame after the
            // slide-in finishes.
            winScore.text = "1";
            return;
        }
        else
        {
            winTopPart.SetActive(false);
            loseTopPart.SetActive(true);
            mainLoseImage.sprite = mainImage;
        }
    }

    /// <summary>
    /// Sets the trigger and records the action; OnEndScreenAnimationOutFinished reads the action
    /// later.
    /// </summary>
    private void StartAnimationOut(ActionAfterAnimOut action)
    {
        animator.SetTrigger("AnimationOut");
        this.action = action;
    }

    private void Empty()
    {

    }
    
    /// <summary>
    /// Runs whichever phases are currently in updater, at least the empty no-op.
    /// </summary>
    private void Update()
    {
        updater.Invoke();
    }

    /// <summary>
    /// Restores counters, bonus, star sprites, particles and scales, so the next win sequence
    /// starts from unlit stars.
    /// </summary>
    private void ResetVictoryScreen()
    {
        currentScoreCounter = 1;
        scoreCounterCurrentTime = 0;
        counterEnabledStars = 0;
        currentCoinsCounter = 0;
        totalSoftCurrencyCollected = 0;
        bonusWinCoinsByStars = 0;

        winStar1.sprite = starOff;
        winStar2.sprite = starOff;
        winStar3.sprite = starOff;

        fxStar1.Stop();
        fxStar2.Stop();
        fxStar3.Stop();

        winStar1.gameObject.transform.localScale = localDefaultScale;
        winStar2.gameObject.transform.localScale = localDefaultScale;
        winStar3.gameObject.transform.localScale = localDefaultScale;
    }

    /// <summary>
    /// Counts down the delay each frame; when it runs out, the next star is revealed, the delay is
    /// re-armed, or the sequence moves on to the coin count.
    /// </summary>
    private void WaitToEnableStar()
    {
        dealyBetweenEnablinStar -= Time.deltaTime;
        if (dealyBetweenEnablinStar <= 0)
        {
            // With 0 stars earned, the counter still reaches 1, star 1 stays off, and the check
            // below goes straight to the coins.
            counterEnabledStars++;

            switch (counterEnabledStars)
            {
                case 1:
                    winStar1.sprite = totalEarnedStars >= 1 ? starOn : starOff;
                    winStar1.gameObject.transform.localScale = totalEarnedStars >= 1 ? scaleUpFiftyPct : localDefaultScale;

					if(totalEarnedStars >= 1)
					{
						this.fxStar1.Play ();

						float temp = this.fxStar1.startLifetime;
						this.fxStar1.startLifetime = temp;
					}
                    break;
                case 2:
                    winStar2.sprite = totalEarnedStars >= 2 ? starOn : starOff;
                    winStar2.gameObject.transform.localScale = totalEarnedStars >= 2 ? scaleUpFiftyPct : localDefaultScale;
					if(totalEarnedStars >= 2)
					{
						this.fxStar2.Play ();

						float temp = this.fxStar2.startLifetime;
						this.fxStar2.startLifetime = temp;
					}
                    break;
                case 3:
                    winStar3.sprite = totalEarnedStars >= 3 ? starOn : starOff;
                    winStar3.gameObject.transform.localScale = totalEarnedStars >= 3 ? scaleUpFiftyPct : localDefaultScale;
                    // The lights are shown only for a full three-star result.
                    winLights.gameObject.SetActive(totalEarnedStars == 3 ? true : false);
					if(totalEarnedStars >= 3)
					{
						this.fxStar3.Play ();

						float temp = this.fxStar3.startLifetime;
						this.fxStar3.startLifetime = temp;
					}
                    break;
            }

            // For example, with 2 stars: star 1 appears, the delay becomes 0.2, star 2 appears,
            // and then the coin phase begins.
            if (counterEnabledStars < totalEarnedStars)
            {
                dealyBetweenEnablinStar = 0.2f;
            }
            else
            {
                earnedCoinsText.gameObject.transform.parent.gameObject.SetActive(true);
                totalSoftCurrencyCollected = Game.game.softCurrencyCollectedInLevel + bonusWinCoinsByStars;
                // Removing before adding stops the phase from being added twice to the multicast
                // delegate.
                updater -= QuicklyCountUpCoins;
                updater += QuicklyCountUpCoins;
                updater -= WaitToEnableStar;

                soundManager.PlaySound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main, true);
            }
        }
    }

    /// <summary>
    /// Shows localScore times elapsed/duration; for example, a score of 2000 shows 500 after 0.25
    /// s, and the exact value is written once the duration has passed.
    /// </summary>
    private void QuicklyCountUpScore()
    {
        if (scoreCounterCurrentTime < scoreCounterDuration)
        {
            scoreCounterCurrentTime += Time.deltaTime;
            float fractionOfTime = scoreCounterCurrentTime / scoreCounterDuration;
            winScore.text = Mathf.RoundToInt(localScore * fractionOfTime).ToString();
        }
        else
        {
            winScore.text = localScore.ToString();
            updater -= QuicklyCountUpScore;

            // A short delay before the first star, which WaitToEnableStar counts down.
            dealyBetweenEnablinStar = 0.1f;

            // One sound for the whole star result; 0 stars plays no sound.
            switch (totalEarnedStars)
            {
                case 1:
                    soundManager.PlaySound(CustomSoundMapping.Map.Star1, SoundLayer.Main, false);
                    break;
                case 2:
                    soundManager.PlaySound(CustomSoundMapping.Map.Star2, SoundLayer.Main, false);
                    break;
                case 3:
                    soundManager.PlaySound(CustomSoundMapping.Map.Star3, SoundLayer.Main, false);
                    break;
            }

            // Removed first so that a repeated run adds the star phase only once.
            updater -= WaitToEnableStar;
            updater += WaitToEnableStar;
        }
    }

    /// <summary>
    /// The same count-up as the score, using the coin total and its own timer; it stops the looping
    /// coin sound when it finishes.
    /// </summary>
    private void QuicklyCountUpCoins()
    {
        if (currentCoinsCounter < scoreCounterDuration)
        {
            currentCoinsCounter += Time.deltaTime;
            float fractionOfTime = currentCoinsCounter / scoreCounterDuration;

            earnedCoinsText.text = "+" + Mathf.RoundToInt(totalSoftCurrencyCollected * fractionOfTime).ToString();
        }
        else
        {
            soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
            earnedCoinsText.text = "+" + totalSoftCurrencyCollected;
            updater -= QuicklyCountUpCoins;
        }
    }

    /// <summary>
    /// Reports the level as levelIndex + 1 and opens the out-of-lives popup as a masked modal.
    /// </summary>
    private void OpenOutOfLivesPopup()
    {
        analytics.OutOfLivesOpenedEvent(Application.loadedLevelName, levelIndex + 1);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true, true);
        outOfLivesPopupModalStarted.Dispatch();
    }

    /// <summary>
    /// Sends the stored LEVEL_SCORE progress to the social service; the restart and exit buttons
    /// call it, while next level and retry do not.
    /// </summary>
    private void ReportProgressToSocialService()
    {
        var levelId = leaderboardConfigModel.GetLeaderboardId("Garfield");
        // A missing progress entry is sent as a score of 0.
        var score = (progressState.GetProgress("LEVEL_SCORE") == null) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;   
        socialService.SetPlayerScore(levelId, score);
    }

    public void OnClickHandlerNextLevel()
    {
        StartAnimationOut(ActionAfterAnimOut.NEXT_LEVEL);
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
    }

    public void OnClickHandlerRestart()
    {
        StartAnimationOut(ActionAfterAnimOut.RESTART);
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
        ReportProgressToSocialService();
    }

    /// <summary>
    /// With no energy left, the out-of-lives popup opens and the end screen stays up, because no
    /// out animation or action is set.
    /// </summary>
    public void OnClickHandlerRetry()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (energySystemService.IsEnergyEmpty)
        {
            OpenOutOfLivesPopup();
        }
        else
        {
            StartAnimationOut(ActionAfterAnimOut.RETRY);
        }
        soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
    }

    public void OnClickHandlerExit()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        StartAnimationOut(ActionAfterAnimOut.EXIT);
        soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
        ReportProgressToSocialService();
    }

    /// <summary>
    /// Entry point for each showing: it sets up the animator, config and level index, fills the
    /// screen, and then starts the in animation with the win flag set.
    /// </summary>
    private void OnEndScreenModalStarted(Game.LevelEndCause levelEndCause)
    {
        if (animator == null)
        {
            animator = base.gameObject.GetComponent<Animator>();
        }

        itemServices.Init();

        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        levelIndex = mapConfigData.levelNames.IndexOf(Game.game.level.id);
        PrepareEndScreenForSlide(levelEndCause);
        // The animator's isWin flag must be set before AnimationIn, so the win or lose version of
        // the animation plays.
        animator.SetBool("isWin", levelEndCause == Game.LevelEndCause.WIN ? true : false);
        animator.SetTrigger("AnimationIn");        
        generalServices.SetFbRewardsOnNotconnectedPart(notConnectedPart.rewardSoftCurrencyNumberText,
                                                       notConnectedPart.rewardHardCurrencyNumberText,
                                                       notConnectedPart.rewardTokenImgHolder, notConnectedPart.rewardTokenNumberText,
                                                       notConnectedPart.rewardUnlockItemImageHolder,
                                                       notConnectedPart.rewardUnlockItemText);

        if (levelIndex >= 0)
        {
            levelFriendsLeaderboardView.CheckLoginAndShowleaderboard(levelIndex);
        }
    }

    /// <summary>
    /// Only wins start the score, star and coin phases; a loss shows static content.
    /// </summary>
    private void OnEndScreenSlideInFinished()
    {
        if (isWin == true)
        {
            updater -= QuicklyCountUpScore;
            updater += QuicklyCountUpScore;
        }
    }

    /// <summary>
    /// Puts the reward images back in their holders, closes the modal and stops the coin sound,
    /// then sends the signal that matches the stored action.
    /// </summary>
    private void OnEndScreenAnimationOutFinished()
    {
        itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardTokenImgHolder);
        itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardUnlockItemImageHolder);
        base.gameObject.GetComponent<AppModalView>().Close();
        soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
        if (isWin)
        {
            // Only the win layout has animated state that needs resetting.
            ResetVictoryScreen();
        }
        switch (action)
        {
            case ActionAfterAnimOut.NEXT_LEVEL:
                goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.NEXT_LEVEL);
                break;
            case ActionAfterAnimOut.RESTART:
                levelRestart.Dispatch();
                break;
            case ActionAfterAnimOut.RETRY:
                levelRetry.Dispatch();
                break;
            case ActionAfterAnimOut.EXIT:
                goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.EXIT_FROM_FAIL);
                break;
        }
    }

    /// <summary>
    /// Removes itself first, so it handles a single interstitial result and then sends the retry
    /// signal.
    /// </summary>
    private void OnInterstitalDone(LocationResult result)
    {
        interstitialDoneSignal.RemoveListener(OnInterstitalDone);
        levelRetry.Dispatch();
    }

    /// <summary>
    /// Closes the modal when the model sync completes, whatever animation is in progress.
    /// </summary>
    private void OnCompleteModalSyncSignal()
    {
        base.gameObject.GetComponent<AppModalView>().Close();
    }
}
