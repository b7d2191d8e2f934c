/*
 * Runs one level from start to end. Awake registers the static instance and gives the per-frame
 * `updater` chain an empty target. Start then subscribes to the signals and calls InitializeLevel,
 * which loads the level and resets all per-level state. Update takes three frames to get from
 * INITIALIZING_LEVEL to BRIEFING; gameplay begins when the briefing ends. GameplayUpdater, added
 * to `updater`, counts the level time down. The win and fail paths record an end cause and run a
 * countdown for the end animations. FinishLevelEndAnimations then offers a revive, fails the level
 * for good, or moves on to mystery box rewards and the end screen.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TabTale;
using TabTale.Publishing;

//Game controller
public partial class Game : GameView
{
    /// <summary>
    /// Compared as a string with `level.id` in OnReturnToMap. Leaving level "200" with reason
    /// NEXT_LEVEL dispatches `outroIn` instead of loading the map.
    /// </summary>
    public const int LASTLEVEL_WIN_OUTRO = 200;

    [HideInInspector]
    public State state;
	public PolyNav2D polyNav;
	
	/// <summary>
	/// The signature of the callbacks chained on `updater` and invoked once per frame.
	/// </summary>
	private delegate void Updater();
	
	/// <summary>
	/// The static instance returned by `game`. Initialize overwrites it, so the Game that awoke
	/// last is the one returned.
	/// </summary>
	private static Game _game;
    [HideInInspector]
    public int score;
	[HideInInspector]
	public int mealsEaten;
	/// <summary>
	/// A multicast chain invoked at the top of every Update. Initialize adds Empty and no code here
	/// removes it, so the chain keeps a target while GameplayUpdater and the tutorial watcher are
	/// added and removed.
	/// </summary>
	private Updater updater;
	private Updater updaterBeforePause;
    /// <summary>
    /// Tracked apart from `state`. shouldSkipUpdater stops the timer unless this is Playing,
    /// TryOpenRevive requires Playing, and OnReturnToMap passes the final value to
    /// `matchStateModel.EndMatch`.
    /// </summary>
    private MatchStatus matchStatus = MatchStatus.Ready;
	/// <summary>
	/// Replaced by LoadLevel on every load. It holds the whole-second HUD time, the star
	/// thresholds, the star progress and the score limits that the handlers read.
	/// </summary>
	public LevelData levelData; 
	public enum State
	{
		INITIALIZING_LEVEL, BRIEFING, PLAYING, PAUSED, PLAYING_END_ANIMATIONS, WAITING_FOR_REVIVE, SHOWING_ENDSCREEN 
	}
	public enum LevelEndCause{
		WIN, FAIL_CAUGHT, FAIL_TIME_OUT, FAIL_OBJECTIVE_UNFULFILLED, FAIL_ALL_PATRONS_LEFT, QUIT
	}
    public enum LevelProgress
    {
        LEVEL_STARS, LEVEL_SCORE
    }

	//Timers
	private float hybernationTime = 3.0f;	
    [HideInInspector]
    public float gameplayTimer;
    [HideInInspector]
    public float levelTotalTime;
    /// <summary>
    /// The float countdown behind the HUD timer. In BELLY_RUMBLE and EVENT_MODE it is also
    /// dispatched each frame as the hunger value, and meals refill it.
    /// </summary>
    public float levelTimeLeft;
    /// <summary>
    /// The length of a win's end animation. Failures use half of it, and SetPatronTurnDelays
    /// spreads the patrons' turns across the full value.
    /// </summary>
    public static float levelEndAnimationDuration = 5f;
	/// <summary>
	/// Read from config in InitializeLevel and passed to `reviveStart` when a revive is offered.
	/// </summary>
	private float reviveTime;
    [HideInInspector]
    private bool showCacheButtonRevive;

	//Frame Counter
    [HideInInspector]
	public int frameCounter = 0;
	/// <summary>
	/// Together with `referencesValid`, this stages INITIALIZING_LEVEL across frames.
	/// InitializeLevel clears both flags so a reload repeats the staging.
	/// </summary>
	private bool firstFramePassed = false;
	private bool referencesValid = false;
	/// <summary>
	/// The cache for randomForThisFrame: the fixed frame of the last roll and the value rolled on
	/// it.
	/// </summary>
	private int lastRandomFrame = 0;
	private int lastRandom = 0;
    [HideInInspector]
    public int hardCurrencyCollectedInLevel = 0;
    [HideInInspector]
    public int softCurrencyCollectedInLevel = 0;
    [HideInInspector]
    public int mysteryBoxesCollectedInLevel = 0;
    [HideInInspector]
    public int mysteryBoxesPremiumCollectedInLevel = 0;
    [HideInInspector]
    public int colectedBonusScore = 0;
    /// <summary>
    /// Set by OnSetupTutorialInLevel for MAIN and ANGER tutorial levels. It skips the
    /// remaining-time bonus on a win outside event mode.
    /// </summary>
    private bool ignoreIncreaseBonusScoreForRemainingTime = false;

    //Patron visuals
    private int numPatronsBlinking = 0;
    /// <summary>
    /// The cooldown before another patron may start blinking. decreaseBlinkingPatrons re-arms it,
    /// and it only counts down after `patronDissapearancesStartTime`.
    /// </summary>
    private float timeUntilNextPatronAllowedToBlink = 0;
    [HideInInspector]
    public float patronDissapearancesStartTime;

    //End animation
	public float patronTurnInterval;
	/// <summary>
	/// Counts down from the duration chosen in StartLevelEndAnimations. Once it goes below zero,
	/// FinishLevelEndAnimations runs.
	/// </summary>
	private float levelEndAnimationTimer;
	/// <summary>
	/// The end cause stored by StartLevelEndAnimations. FinishLevelEndAnimations and
	/// ShowMysteryBoxRewardsOrEndScreen branch on it.
	/// </summary>
	private LevelEndCause levelEndCause;

    /// <summary>
    /// Percent chances and coin amounts for the two coin-drop tiers in OnFeedingEnded. These
    /// initial values are replaced from the general config in InitializeLevel.
    /// </summary>
    private int cahnceForSoftDropInLevelFirst = 25;
    private int cahnceForSoftDropInLevelSecond = 5;
    private int softDropInLevelFirst = 10;
    private int softDropInLevelSecond = 50;
    /// <summary>
    /// The events returned by the event system at level start. The first entry, when there is one,
    /// is cached in `_availableEventData` for analytics names.
    /// </summary>
    private List<EventConfigData> availableEventData;
    private EventConfigData _availableEventData;
    [HideInInspector]
    public OutfitConfigData activeOutfit;
    [HideInInspector]
    public int gameTimeBonusFromOutfit;
    [HideInInspector]
    public PowerupManager powerupManager;
    [HideInInspector]
    public List<AnimationGroupOptimizer> animationGroupOptimizers = new List<AnimationGroupOptimizer>();
    [HideInInspector]
    public int bounusCoinsForWinOneStar;
    [HideInInspector]
    public int bounusCoinsForWinTwoStars;
    [HideInInspector]
    public int bounusCoinsForWinThreeStars;
    [HideInInspector]
    public bool isPaused;
    /// <summary>
    /// Revive counters for analytics, both reset in InitializeLevel and both set in
    /// OnReviveSuccess.
    /// </summary>
    private int numberOfRevivesUsed;
    /// <summary>
    /// The star count stored for this level before the attempt, reported with the start, win, fail
    /// and quit analytics events.
    /// </summary>
    private int initialLevelNumberOfStarsOnStart;
    private bool reviveRVwatch;
    /// <summary>
    /// Rebuilt by LoadLevel. InitializeLevel dresses it in the active outfit.
    /// </summary>
    public Hero hero;
    public FeedBar feedBar;
    /// <summary>
    /// The active mode's win condition, assigned in SetGameMode. OnIncreaseScore,
    /// CheckScoreInEndlessMode, FailTimeOut and the riot handler call it.
    /// </summary>
    public BoolDelegate levelRequirementsMet;
    
    #region SIGNALS
    
    /// <summary>
    /// The injected properties below are filled by the injection framework. AddListeners and
    /// RemoveListeners subscribe and unsubscribe this class's handlers on the signals among them in
    /// matching pairs.
    /// </summary>
    [Inject]
    public DeltaDNAEventsService analytics{get;set;}

    public List<Transform> foodSplatFXPrefabs = new List<Transform>();

	/// <summary>
	/// Hidden again on each InitializeLevel and shown by PlayWinFX 3.5 seconds into a massive win.
	/// </summary>
	public Transform endlevelFX;

    [Inject]
    public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
    [Inject]
    public LevelInitialized levelInitialized { get; set; }
    [Inject]
    public BriefingStarted briefingStarted { get; set; }
    [Inject]
    public BriefingFinished briefingFinished{ get; set; }
    [Inject]
    public IncreaseBonusScore increaseBonusScore{ get; set; }
	[Inject]
	public IncreaseScore increaseScore{get;set;}
    [Inject]
    public ScoreChanged scoreChanged { get; set; }
    [Inject]
    public Caught caught { get; set; }
    [Inject]
    public GoToMap goToMap { get; set; }
    [Inject]
    public LevelRestart levelRestart { get; set; }
    [Inject]
    public LevelRetry levelRetry { get; set; }
    [Inject]
    public GameplayStarted gameplayStarted { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject]
    public LevelTimerUpdated levelTimerUpdated { get; set; }
    [Inject]
    public StarEarned starEarned { get; set; }
    [Inject]
    public LevelWon levelWon { get; set; }
    [Inject]
    public LevelFailed levelFailed { get; set; }
	[Inject]
	public LevelEndAnimationsStarted levelAnimationsStarted {get;set;}
	[Inject]
	public LevelEndAnimationsEnded levelAnimationsEnded {get;set;}
	[Inject]
	public ObjectiveSlideInFinished objectiveSlideInFinished {get;set;}
	[Inject]
	public ShowEndScreen showEndScreen {get;set;}
    [Inject]
    public LevelTogglePause levelTogglePause { get; set; }
    [Inject]
    public ReviveStart reviveStart { get; set; }
    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }
    [Inject]
    public ReviveFailed reviveFailed { get; set; }
    [Inject]
    public PowerUpStarted powerUpStarted { get; set; }
    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }
    [Inject]
    public PowerUpTimerUpdated powerUpTimerUpdated { get; set; }
    [Inject]
    public PatronLeft patronLeft { get; set; }
    [Inject]
    public FeedingEnded feedingEnded { get; set; }
    [Inject]
    public LevelDropSoftCurrency levelDropSoftCurrency { get; set; }
    [Inject]
    public PatronSwitchMood patronSwitchMood { get; set; }
    [Inject]
    public PatronStartedBlinking patronStartedBlinking { get; set; } 
    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public MapConfigModel mapConfigModel { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }
    [Inject]
    public OutfitService outfitService { get; set; }
    [Inject]
    public LevelStateModel levelStateModel { get; set; }
    [Inject]
    public ProgressStateModel progressStateModel { get; set; }
    [Inject]
    public TutorialStepStarted tutorialStepStarted { get; set; }
    [Inject]
    public TutorialStepFinished tutorialStepFinished { get; set; }
    [Inject]
    public LevelTimeDroppedBelowTutorialLimit levelTimeDroppedBelowTutorialLimit { get; set; }
    [Inject]
    public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }
    [Inject]
    public MysteryBoxOpenedSignal mysteryBoxOpenedSignal { get; set; }
    [Inject]
    public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public CurrencyStateModel currenyStateModel { get; set; }
    [Inject]
    public MatchStateModel matchStateModel { get; set; }
    [Inject]
    public LevelConfigModel levelConfigModel { get; set; }
    [Inject]
    public GeneralParameterConfigModel generalParameterConfig { get; set; }
    [Inject]
    public EnergySystemService energySystemService { get; set; }
    [Inject]
    public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }
    [Inject]
    public IRewardedAds rewardedAds { get; set; }
    [Inject]
    public EventStateModel eventStateModel { get; set; }
    [Inject]
    public EventSystemService eventSystemService { get; set; }
    [Inject]
    public EventConfigModel eventConfigModel { get; set; }
    [Inject]
    public FirstWinInLevelSignal firstWinInLevel { get; set; }
    [Inject]
    public OutroIn outroIn { get; set; }
    [Inject]
    public RequestInterstitialSignal requestInterstitialSignal { get; set; }
    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { get; set; }
    [Inject]
    public InterstitialChecker interstitialChecker { get; set; }
    #endregion
	
	#region ADDITIONAL_SIGNALS
	
	[Inject]
	public LayoutConfigModel layoutModel{get;set;}
	
	[Inject]
	public VisualStyleConfigModel visualStyleModel{get;set;}
	
	[Inject]
	public PatronConfigModel patronModel{get;set;}

	[Inject]
	public WatcherConfigModel watcherModel{get;set;}

	[Inject]
	public WatcherBeamConfigModel watcherBeamModel{get;set;}

    [Inject]
    public SetupTutorialInLevel setupTutorialInLevel { get; set; }

    [Inject]
    public ICrashTools crashTools { get; set; }

    #endregion

	/// <summary>
	/// Returns the instance set in Initialize. It logs when no instance exists yet, but still
	/// returns the null value.
	/// </summary>
	public static Game game 
	{
		get 
		{
			if (_game == null)
			{
                DevDebug.Log("NOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOO!");
			}
			
			return _game;
		}
	}

	/// <summary>
	/// Initialize runs here so the static instance is set during Awake, before any object reads
	/// `game` from its Start.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}
	
	/// <summary>
	/// Adding Empty means the first Update never invokes an empty delegate chain.
	/// </summary>
	public void Initialize()
	{
		updater += Empty;
		_game = this;
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		// The listeners must be in place before InitializeLevel. LoadLevel dispatches
		// `setupTutorialInLevel` during the call, and OnSetupTutorialInLevel has to receive it.
		AddListeners();
		InitializeLevel();
		// Stops whatever is on the music layer and starts the looping game music.
		soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);		
	}
    /// <summary>
    /// Unsubscribes the signal handlers, including the mode-specific ones, and takes the tutorial
    /// time watcher off the chain.
    /// </summary>
    public void OnDestroy()
    {
        base.OnDestroy();
		RemoveListeners();	
        updater -= WaitToTimeDropBelowLimitAndLetKnowTutorial;
	}
    /// <summary>
    /// Resets every per-level value and starts the INITIALIZING_LEVEL staging. LoadLevel must run
    /// first, because SetGameMode, `level` and `levelData` below all depend on what it builds.
    /// </summary>
    public void InitializeLevel()
    {
        DevDebug.Log("State = INITIALIZING_LEVEL in Game.InitializeLevel");
        availableEventData = eventSystemService.GetAvailableEvents();
        // `_availableEventData` only changes when the event list is non-empty. Otherwise it keeps
        // whatever value it had before.
        if (availableEventData.Count > 0)
        {
            _availableEventData = availableEventData[0];
        }
		// Clearing both flags and entering INITIALIZING_LEVEL makes Update repeat the three-frame
		// staging for this load.
		firstFramePassed = false;
		referencesValid = false;
		state = State.INITIALIZING_LEVEL;
		LoadLevel();
        SetGameMode();
   
        LevelLoader.levelName = level.id;
        levelTotalTime = 0;
        gameTimeBonusFromOutfit = 0;
        activeOutfit = outfitService.GetActiveOutfit();
        if(activeOutfit != null)
        {
            gameTimeBonusFromOutfit = outfitService.GetModedGameTime();
            outfitService.WearOutfit(hero);
        }
		cahnceForSoftDropInLevelFirst = generalParameterConfig.GetInt("cahnceForSoftDropInLevelFirst");
		cahnceForSoftDropInLevelSecond = generalParameterConfig.GetInt("cahnceForSoftDropInLevelSecond");
		softDropInLevelFirst = generalParameterConfig.GetInt("softDropInLevelFirst");
		softDropInLevelSecond = generalParameterConfig.GetInt("softDropInLevelSecond");
		bounusCoinsForWinOneStar = generalParameterConfig.GetInt("bounusCoinsForWinOneStar");
		bounusCoinsForWinTwoStars = generalParameterConfig.GetInt("bounusCoinsForWinTwoStars");
		bounusCoinsForWinThreeStars = generalParameterConfig.GetInt("bounusCoinsForWinThreeStars");
        // Example: a configured 60 seconds plus a 10-second outfit bonus gives `levelTotalTime`
        // 70. The float countdown and the whole-second HUD value both start at 70.
        levelTotalTime = (levelData.levelTimeLeft)+ gameTimeBonusFromOutfit;
        levelTimeLeft = levelTotalTime;
		levelData.currentTime = (int)levelTotalTime;
        levelTimerUpdated.Dispatch((int)levelTotalTime);
		// Runs after LoadLevel has placed this level's objects.
		polyNav.GenerateMap(true);
        score = 0;
        colectedBonusScore = 0;
        mealsEaten = 0;
        patronLeftXMark.gameObject.SetActive(false);
        numPatronsBlinking = 0;
        // Patron blink cooldowns stay idle until gameplay time passes this random start time.
        patronDissapearancesStartTime = GetRandomPatronDissaperanceStartTime();
        timeUntilNextPatronAllowedToBlink = 0;
        frameCounter = 0;
        lastRandomFrame = 0;
        if(powerupManager == null)
        {
            powerupManager = gameObject.GetComponent<PowerupManager>();
        }
        hardCurrencyCollectedInLevel = 0;
        mysteryBoxesCollectedInLevel = 0;
        mysteryBoxesPremiumCollectedInLevel = 0;
        softCurrencyCollectedInLevel = 0;
		reviveTime = generalParameterConfig.GetFloat("reviveTime");
        numberOfRevivesUsed = 0;
        reviveRVwatch = false;
        endlevelFX.gameObject.SetActive(false);

        // The analytics event name is the level id. In event mode with an available event it
        // becomes the event's id and name joined by "_".
        string eventName = level.id;
        if(level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            if (availableEventData.Count > 0)
            {
                eventName = _availableEventData.id + "_" + _availableEventData.name;
            }
            List<EventStateData> tempEventData = eventSystemService.GetCurrentEvents();
            // Uses the first current event. Its saved score and id are used later by the event win
            // check and SaveEventModeProgress.
            currentEventData = tempEventData[0];
            List<EventPrizeData> sortedList = eventConfigModel.GetProgressionPrizes(tempEventData[0].id);
            // Sorts the progression prizes in ascending order of value, so the last entry is the
            // highest. For example, 50, 200 and 120 sort to 50, 120, 200, giving `eventMaxPrize`
            // 200.
            sortedList.Sort(delegate(EventPrizeData x, EventPrizeData y)
                {
                    if (x.value < y.value)
                        return -1;
                    if (x.value > y.value)
                        return 1;
                    return 0;
                });

            if (sortedList != null && sortedList.Count>0)
            {
                eventMaxPrize = sortedList[(sortedList.Count - 1)].value;
            }
            else
            {
                // With no prizes the target becomes Int32.MaxValue, so the endless win check
                // cannot pass.
                eventMaxPrize = Int32.MaxValue;
            }
            // The event score saved before this level. LevelRequirementsMetInEndless and
            // SaveEventModeProgress add this level's score to it.
            eventScoreEarnedTillNow = currentEventData.score;
        }
        // Read before any progress is written, so the analytics events report the stars held when
        // the attempt began.
        initialLevelNumberOfStarsOnStart = levelStateModel.GetLevelProgress(level.id, LevelProgress.LEVEL_STARS).value;
        analytics.MissionStartedEvent(level.tutorialType != TutorialLevel.TutorialLevelType.NONE,
                                      GameDefinitions.objectives[levelData.config.gameMode],
                                      level.oneStarScore,
                                      level.twoStarsScore,
                                      level.threeStarsScore,
                                      eventName,
									  levelData.config.id,
                                      initialLevelNumberOfStarsOnStart);
    }
    /// <summary>
    /// The highest progression prize, used as the event-mode score target.
    /// </summary>
    int eventMaxPrize;
    EventStateData currentEventData;
    /// <summary>
    /// Adds the tier bonuses cumulatively. With tiers of 10, 20 and 30, one star gives 10, two give
    /// 30 and three give 60. Zero or negative gives 0, and any value above 3 pays the same as 3.
    /// </summary>
    public int CalculateEarnedSoftCurrency(int stars)
    {
        int result = 0;

        if (stars > 0)
        {
            result += bounusCoinsForWinOneStar;
        }
        if (stars > 1)
        {
            result += bounusCoinsForWinTwoStars;
        }
        if (stars > 2)
        {
            result += bounusCoinsForWinThreeStars;
        }

        return result;
    }
    /// <summary>
    /// Draws a float in the configured min and max range, used to re-arm the blink cooldown.
    /// </summary>
    private float GetRandomTimeBetweenPatronDisappearances()
    {
        return UnityEngine.Random.Range(levelData.config.patronTimeBetweenDisappearances.min, levelData.config.patronTimeBetweenDisappearances.max);
    }
    private float GetRandomPatronDissaperanceStartTime()
    {
        return UnityEngine.Random.Range(levelData.config.patronDisappearanceStartTime.min, levelData.config.patronDisappearanceStartTime.max);
    }

	/// <summary>
	/// Every subscription here has a matching removal in RemoveListeners. Mode-specific listeners
	/// are added separately by SetGameMode.
	/// </summary>
	public void AddListeners(){
		briefingFinished.AddListener(OnBriefingFinished);
		increaseScore.AddListener(OnIncreaseScore);
		caught.AddListener(OnCaught);
		goToMap.AddListener(OnReturnToMap);
		levelRestart.AddListener(OnRestart);
        levelRetry.AddListener(OnLevelRetry);
        levelTogglePause.AddListener(OnLevelTogglePause);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        powerUpStarted.AddListener(OnPowerUpStarted);
        powerUpFinished.AddListener(OnPowerUpFinished);
        patronLeft.AddListener(OnPatronLeft);
        feedingEnded.AddListener(OnFeedingEnded);
        increaseBonusScore.AddListener(OnIncreaseBonusScore);
        patronSwitchMood.AddListener(OnPatronSwitchMood);
        patronStartedBlinking.AddListener(OnPatronStartedBlinking);            
        setupTutorialInLevel.AddListener(OnSetupTutorialInLevel);
        modalMysteryBoxRewardOutFinished.AddListener(OnRewardOpened);
        tutorialStepStarted.AddListener(OnTutorialStepStarted);
        tutorialStepFinished.AddListener(OnTutorialStepFinished);
        firstWinInLevel.AddListener(PlayerFirstWin);
	}
	/// <summary>
	/// Also calls RemoveGameModesListeners, which reads `level.gameMode` to decide which mode
	/// listener to drop.
	/// </summary>
	public void RemoveListeners(){
		briefingFinished.RemoveListener(OnBriefingFinished);
		increaseScore.RemoveListener(OnIncreaseScore);
		caught.RemoveListener(OnCaught);
		goToMap.RemoveListener(OnReturnToMap);
		levelRestart.RemoveListener(OnRestart);
        levelRetry.RemoveListener(OnLevelRetry);
        levelTogglePause.RemoveListener(OnLevelTogglePause);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        reviveFailed.RemoveListener(OnReviveFailed);
        powerUpStarted.RemoveListener(OnPowerUpStarted);
        powerUpFinished.RemoveListener(OnPowerUpFinished);
        patronStartedBlinking.RemoveListener(OnPatronStartedBlinking);            
        patronLeft.RemoveListener(OnPatronLeft);
        feedingEnded.RemoveListener(OnFeedingEnded);
        increaseBonusScore.RemoveListener(OnIncreaseBonusScore);
        patronSwitchMood.RemoveListener(OnPatronSwitchMood);
        setupTutorialInLevel.RemoveListener(OnSetupTutorialInLevel);
        modalMysteryBoxRewardOutFinished.RemoveListener(OnRewardOpened);
        tutorialStepStarted.RemoveListener(OnTutorialStepStarted);
        tutorialStepFinished.RemoveListener(OnTutorialStepFinished);
        firstWinInLevel.RemoveListener(PlayerFirstWin);
        RemoveGameModesListeners();
    }

    /// <summary>
    /// The level number argument is not used. The event reports the coins and the current star
    /// index of this Game's level.
    /// </summary>
    private void PlayerFirstWin(int levelNumber)
    {
        analytics.LevelUpEvent(GetTotalCoinsEarnedInLevel(),
                             level.tutorialType != TutorialLevel.TutorialLevelType.NONE,
                             levelData.config.id,
                             GameDefinitions.objectives[levelData.config.gameMode],
                             level.oneStarScore,
                             level.twoStarsScore,
                             level.threeStarsScore,
                             levelData.currentStarIndex);
	}

	/// <summary>
	/// Only stores and logs the new state. No enter or exit actions run here; callers handle those.
	/// </summary>
	public void SwitchState(State newState)
    {
		DevDebug.Log ("Game.SwitchState( " + newState.ToString () + " )");
		state = newState;
	}
    public void SwitchMatchStatus(MatchStatus newMatchStatus)
    {
        DevDebug.Log("Game.SwitchMatchStatus( " + newMatchStatus.ToString() + " )");
        matchStatus = newMatchStatus;
    }
    // Update is called once per frame
    public void Update()
    {
		// The chain runs before the state switch on every frame, in every state.
		updater();	
		
		switch (state)
        {
			
			// The staging takes three frames. Frame 1 sets `firstFramePassed`. Frame 2 marks
			// references valid and dispatches `gameObjectReferencesValid`. Frame 3 dispatches
			// `levelInitialized` with `levelData`, enters BRIEFING and dispatches
			// `briefingStarted`.
			case State.INITIALIZING_LEVEL:
                if (!firstFramePassed) //wait 1 frame so all the Awake functions in the level are initialized
                {
					firstFramePassed = true;
				}
                else if (!referencesValid) //wait for nexty frame to call start setting references if you need to
                {
					referencesValid = true;
                    MakeSpaghetti();
					gameObjectReferencesValid.Dispatch ();
				}
                else {

					levelInitialized.Dispatch (levelData);
					SwitchState(State.BRIEFING);
					DevDebug.Log ("BRIEFING STARTED");
					briefingStarted.Dispatch ();
				}
				break;
			case State.BRIEFING :
				break;
			case State.PLAYING :
				break;
			case State.PAUSED :
				break;
            case State.PLAYING_END_ANIMATIONS :
                // The end-animation countdown advances only through this case, so it runs once per
                // rendered frame.
                ShowLevelEndAnimations();
                break;
            case State.WAITING_FOR_REVIVE :
                break;
            case State.SHOWING_ENDSCREEN :
                break;

        }
		//FixedUpdate () is called 50 a second, but Update () is called by frame rate. so it is called more often on a more powerful devices
    }
    private void FixedUpdate()
    {
		frameCounter++;//alias fixedFrame
	}
    //State transitions
    private void StartGamePlay()
    {
        // Enters PLAYING with match status Playing and restarts the gameplay clock. Time only
        // starts counting down from here.
        DevDebug.Log("START GAME PLAY");
        SwitchState(State.PLAYING);
        SwitchMatchStatus(TabTale.MatchStatus.Playing);
		// Removing the handler before adding it keeps exactly one copy of GameplayUpdater on the
		// chain, even if gameplay is started more than once.
		updater -= GameplayUpdater;
		updater += GameplayUpdater;
        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        // Levels among the first ten of the "Default" map get the tutorial time watcher. IndexOf
        // returns -1 for a level not in the list, which also passes this check.
        if (mapConfigData.levelNames.IndexOf(level.id) < 10)
        {
            updater -= WaitToTimeDropBelowLimitAndLetKnowTutorial;
            updater += WaitToTimeDropBelowLimitAndLetKnowTutorial;
        }
        gameplayTimer = 0;
        gameplayStarted.Dispatch();
   }
    /// <summary>
    /// Set in StartGamePlay and read again by ReduceEnergy.
    /// </summary>
    MapConfigData mapConfigData;
    /// <summary>
    /// Stores the end cause and starts the countdown. With a duration of 5, a win runs for 5
    /// seconds and a failure for 2.5.
    /// </summary>
    private void StartLevelEndAnimations(LevelEndCause levelEndCause)
    {
        DevDebug.Log("START LEVEL END ANIMATIONS");
	    DevDebug.Log("CAUSE:"+levelEndCause);
        this.levelEndCause = levelEndCause;
	
		levelEndAnimationTimer = levelEndAnimationDuration;	
		if(levelEndCause != LevelEndCause.WIN)
		{
			levelEndAnimationTimer = levelEndAnimationDuration/2f;	
		}
        SwitchState(State.PLAYING_END_ANIMATIONS);
	    levelAnimationsStarted.Dispatch ();
    }
    /// <summary>
    /// Uses scaled `Time.deltaTime`, so setting the time scale to 0 in a pause also stops this
    /// countdown.
    /// </summary>
    private void ShowLevelEndAnimations()
    {        
        levelEndAnimationTimer -= Time.deltaTime;
        //Countdown by (Time.deltaTime) per second
        DevDebug.Log("levelEndTimer: "+levelEndAnimationTimer);
        if (levelEndAnimationTimer < 0)
        {
	        FinishLevelEndAnimations();
        }
    }
	
    /// <summary>
    /// If all patrons left, the level fails with no revive. If the patron was caught, time ran out
    /// or the objective failed, a revive is offered when TryOpenRevive allows it. Otherwise a free
    /// revive is granted once per level while CostumeKing is in use, and failing both, the level
    /// fails. Any other cause, WIN included, goes to rewards or the end screen.
    /// </summary>
    private void FinishLevelEndAnimations()
    {
        DevDebug.Log("FINISH LEVEL END ANIMATIONS");
	    soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
	    soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
		if (levelEndCause == LevelEndCause.FAIL_ALL_PATRONS_LEFT) {
			FailLevelIrrevocably (levelEndCause);
		} else if (levelEndCause == LevelEndCause.FAIL_CAUGHT || levelEndCause == LevelEndCause.FAIL_TIME_OUT || levelEndCause == LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED) {
			if (!TryOpenRevive ()) {
				// The free revive is recorded against the level id, so it applies only once per
				// level.
				bool freeReviveUsedInCostumkeLevel = mapStateModel.IsFreeReviveUsedInLevel (game.level.id);
				bool costumekingInUse = inventoryStateModel.ItemInUse ("CostumeKing");
				if (!freeReviveUsedInCostumkeLevel && costumekingInUse) {
					mapStateModel.UseFreeReviveOnLevel (game.level.id);
					// The free revive goes through `reviveSuccess` with the configured extra time,
					// the same signal an ad revive uses.
					reviveSuccess.Dispatch (generalParameterConfig.GetInt ("additionalTimeRevive"));
				} else {
					FailLevelIrrevocably (levelEndCause);
				}
			} else {
				ModalPopupRevive.ReasonForRevive reason = ConvertToReasonForRevive (levelEndCause);
				// Gameplay waits in WAITING_FOR_REVIVE until `reviveSuccess` or `reviveFailed`
				// arrives.
				SwitchState (State.WAITING_FOR_REVIVE); 
				reviveStart.Dispatch (reason, reviveTime, showCacheButtonRevive);
			}
		} else {
			ShowMysteryBoxRewardsOrEndScreen();
		}
    }
    /// <summary>
    /// Maps the three revivable causes to popup reasons. Every other cause maps to UNDEFINED, for
    /// which OnReviveFailed has no case.
    /// </summary>
    private ModalPopupRevive.ReasonForRevive ConvertToReasonForRevive(LevelEndCause endCause)
    {
        switch (endCause)
        {
            case LevelEndCause.FAIL_CAUGHT:
                return ModalPopupRevive.ReasonForRevive.CAUGHT;

            case LevelEndCause.FAIL_TIME_OUT:
                return ModalPopupRevive.ReasonForRevive.LEVEL_TIME_OUT;

            case LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
                return ModalPopupRevive.ReasonForRevive.OBJECTIVE_FAILED;

            default:
                return ModalPopupRevive.ReasonForRevive.UNDEFINED;

        }
    }
    private void LevelEndCauseSpecificCleanupForRevive( LevelEndCause levelEndCause )
    {
    }
    /// <summary>
    /// True once the countdown has gone below zero, or whenever the match is not Playing (paused,
    /// won, lost or ready).
    /// </summary>
    public bool shouldSkipUpdater()
    {
        return levelTimeLeft < 0 || matchStatus != TabTale.MatchStatus.Playing;
    }
    private void Empty()
	{
	}
	
	/// <summary>
	/// Matches chain entries by method name, so any delegate whose method is named GameplayUpdater
	/// counts as already subscribed. Unpausing and a successful revive use this to add the handler
	/// without duplicating it.
	/// </summary>
	private void SubscribeGameplayUpdaterIfUnsubscribed()
	{
		bool updaterContainsGameplayUpdater = false;

		foreach( Delegate updaterDelegate in updater.GetInvocationList() )
		{
			if( updaterDelegate.Method.Name == "GameplayUpdater" )
			{
				updaterContainsGameplayUpdater = true;
			}
		}

		if( !updaterContainsGameplayUpdater )
		{
			updater += GameplayUpdater;
		}
	}
	
	/// <summary>
	/// The checks run in a fixed order. Gameplay time and the blink cooldown advance whenever the
	/// match is Playing, but the level clock only runs in PLAYING with no TIMEFREEZE or TOM power
	/// active.
	/// </summary>
	private void GameplayUpdater()
	{        
		if (shouldSkipUpdater())
		{
			return;
		}

		gameplayTimer += Time.deltaTime;

        // The cooldown is clamped at 0 so canNextPatronStartBlinking sees an exact zero once it
        // expires.
        if (gameplayTimer > patronDissapearancesStartTime && timeUntilNextPatronAllowedToBlink > 0)
		{
            timeUntilNextPatronAllowedToBlink -= Time.deltaTime;
            if (timeUntilNextPatronAllowedToBlink <= 0)
            {
                timeUntilNextPatronAllowedToBlink = 0;
			}
		}
        
		// While one of these two powers is active, the level clock holds, but gameplay time above
		// still advances.
		if (game.powerupManager.activePower) {
			if( game.powerupManager.activePower.powerType == PowerupConfigData.Type.TIMEFREEZE ||  game.powerupManager.activePower.powerType == PowerupConfigData.Type.TOM){
				return;
			}
		}

		if (state != State.PLAYING)
			return;
		
		levelTimeLeft -= Time.deltaTime;
		// The HUD shows whole seconds. For example, when 14.4 remains the value rounds to 14; if
		// the stored value was 15, it becomes 14 and the timer signal fires once.
		int levelCurrentTime = Mathf.RoundToInt(levelTimeLeft);
        if(level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            hungerChanged.Dispatch(levelTimeLeft);
        }

		if (levelCurrentTime < levelData.currentTime) {
			levelData.currentTime = levelCurrentTime;
			levelTimerUpdated.Dispatch (levelData.currentTime);
			// At zero, the time-out outcome is decided and the countdown is pinned at 0. The
			// handler also unsubscribes itself so no further ticks occur.
			if (levelData.currentTime <= 0)
			{
				FailTimeOut ();
				levelTimeLeft = 0;
				updater -= GameplayUpdater;
			}
		}
    }
    /// <summary>
    /// Fires `levelTimeDroppedBelowTutorialLimit` once, when the HUD time drops below 15, and
    /// removes itself from the chain.
    /// </summary>
    private void WaitToTimeDropBelowLimitAndLetKnowTutorial()
    {
		if (levelData.currentTime < 15)
        {
            updater -= WaitToTimeDropBelowLimitAndLetKnowTutorial;
            levelTimeDroppedBelowTutorialLimit.Dispatch();
        }
    }



    /// <summary>
    /// In event mode, the whole points of the remaining hunger are multiplied by
    /// `scoreByRemainingHungerFraction`, and nothing is dispatched at zero. For example, a hunger
    /// of 7.8 counts as 7 points. Other modes use the remaining-time bonus unless a tutorial turned
    /// it off.
    /// </summary>
    private void IncreaseBonusScoreOnEnd()
    {
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            int hungerPoints = (int)currentHungerAmmount;
            int  bonus = hungerPoints * generalParameterConfig.GetInt("scoreByRemainingHungerFraction");
            if(hungerPoints >0){
                increaseBonusScore.Dispatch(bonus);
            }
        }
        else if (!ignoreIncreaseBonusScoreForRemainingTime)
        {
            IncreaseBonusScoreForRemainingTime();
        }
    }

    private void IncreaseBonusScoreForRemainingTime()
    {
        // Truncated after the multiply. For example, 12.7 seconds left times a rate of 10 gives a
        // bonus of 127.
        int bonus = (int)(levelTimeLeft * generalParameterConfig.GetInt("scoreByRemainingSecond"));
        increaseBonusScore.Dispatch(bonus);
    }

	/// <summary>
	/// The win with the full effect. Setting match status to Won stops the timer through
	/// shouldSkipUpdater before the end-of-level bonus is added. `levelWon` is dispatched with true
	/// after the end-level effect is scheduled.
	/// </summary>
	private void WinMassive()
	{
        DevDebug.Log("Game.WinMassive: DISPATCH LevelWon");
	    soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
	    soundManager.PlaySound(CustomSoundMapping.Map.LevelWinBig, TabTale.SoundLayer.Music, false);

		SwitchMatchStatus(MatchStatus.Won);
		StartLevelEndAnimations(LevelEndCause.WIN);
        IncreaseBonusScoreOnEnd();
        SetPatronTurnDelays();
        DevDebug.Log("Before coroutine:" + Time.deltaTime);
        StartCoroutine(PlayWinFX());
        DevDebug.Log("After coroutine:" + Time.deltaTime);
        DevDebug.Log("Dispatch");
        levelWon.Dispatch(true);
    }
    /// <summary>
    /// WaitForSeconds uses scaled time, so a pause delays the effect.
    /// </summary>
    IEnumerator PlayWinFX()
    {
        DevDebug.Log("playWinFX timer: " + Time.deltaTime);
        yield return new WaitForSeconds(3.5f);
        endlevelFX.gameObject.SetActive(true);
        DevDebug.Log("Coroutine playWinFX ended");
    }
    /// <summary>
    /// The smaller win. It mirrors WinMassive without the end-level effect and dispatches
    /// `levelWon` with false.
    /// </summary>
    private void WinFeeble()
    {
        DevDebug.Log("Game.WinFeeble: DISPATCH LevelWon");
	    soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
	    soundManager.PlaySound(CustomSoundMapping.Map.LevelWinSmall, TabTale.SoundLayer.Music, false);
        SetPatronTurnDelays();

	    SwitchMatchStatus(MatchStatus.Won);
		StartLevelEndAnimations (LevelEndCause.WIN);
        IncreaseBonusScoreOnEnd();
        levelWon.Dispatch(false);		
	}

    /// <summary>
    /// Staggers patron turns evenly across the end animation. For example, 5 seconds with 4 patrons
    /// gives an interval of 1.25 and delays of 0, 1.25, 2.5 and 3.75. With no patrons left, the
    /// float division gives infinity and the loop sets nothing.
    /// </summary>
    private void SetPatronTurnDelays()
    {
        patronTurnInterval = levelEndAnimationDuration / allPatrons.Count;
        for (int i = 0; i < allPatrons.Count; i++)
        {
            Patron patron = allPatrons[i].GetComponent<Patron>();
            patron.turnDelay = patronTurnInterval * i;
        }
    }

    /// <summary>
    /// Ends any active power before the end animation starts, then plays the busted sound on the
    /// main layer once the music has stopped.
    /// </summary>
    private void FailCaught()
	{
		powerupManager.ForcePowerupQuitOnReviveStart ();
		StartLevelEndAnimations( LevelEndCause.FAIL_CAUGHT );
		levelFailed.Dispatch( LevelEndCause.FAIL_CAUGHT );
	    soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
	    soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Main, false);
    }
	
    /// <summary>
    /// Called by the anger management and first-to-finish listeners when their objective is broken.
    /// </summary>
    private void FailObjectiveUnfulfilled()
    {
        DevDebug.Log("FAIL OBJECTIVE UNFULLFILLED");
        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Music, false);
        powerupManager.ForcePowerupQuitOnReviveStart();
        StartLevelEndAnimations(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
        levelFailed.Dispatch(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
    }
    /// <summary>
    /// If enough meals were eaten, losing the last patron still counts as a small win, with no
    /// mode-requirement check. For example, with a minimum of 5 and 6 meals eaten, WinFeeble runs.
    /// </summary>
    private void FinishLevelAllPatronsLeft()
    {
        if (mealsEaten >= levelData.minScore)
        {
            WinFeeble();
        }
        else
        {
            DevDebug.Log("FAIL ALL PATRONS LEFT");
            soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Music, false);
            powerupManager.ForcePowerupQuitOnReviveStart();
            StartLevelEndAnimations(LevelEndCause.FAIL_ALL_PATRONS_LEFT);
            levelFailed.Dispatch(LevelEndCause.FAIL_ALL_PATRONS_LEFT);
        }
	}

    /// <summary>
    /// Time running out is a small win only when the minimum meals are met and the mode's
    /// requirement also holds. Otherwise it is a revivable failure.
    /// </summary>
    private void FailTimeOut()
	{
        powerupManager.ForcePowerupQuitOnReviveStart();
		if( mealsEaten >= levelData.minScore && levelRequirementsMet() )
        {
		    WinFeeble();
		}
        else
        {
		    soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
		    soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Music, false);

		    StartLevelEndAnimations( LevelEndCause.FAIL_TIME_OUT );
		    levelFailed.Dispatch( LevelEndCause.FAIL_TIME_OUT );
		}
	}
    /// <summary>
    /// The failure is final here. The match is marked Lost, the analytics event is sent, and energy
    /// is charged before rewards or the end screen.
    /// </summary>
    private void FailLevelIrrevocably(LevelEndCause reason)
    {
        SwitchMatchStatus(MatchStatus.Lost);
        string eventName = level.id;
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE && availableEventData.Count > 0)
        {
            eventName = _availableEventData.id + "_" + _availableEventData.name;
        }
        analytics.MissionFailedEvent(GetTotalCoinsEarnedInLevel(),
                                     level.tutorialType != TutorialLevel.TutorialLevelType.NONE,
                                     GameDefinitions.objectives[levelData.config.gameMode],
                                     eventName,
                                     levelData.config.id,
                                     game.mealsEaten,
                                     (levelData.config.gameMode == GameDefinitions.GameModes.RIOT),
                                     game.angeredPatrons.Count,
                                     level.oneStarScore,
                                     level.twoStarsScore,
                                     level.threeStarsScore,
                                     reason.ToString(),
                                     initialLevelNumberOfStarsOnStart,
									 numberOfRevivesUsed,
                                     reviveRVwatch);
        //WARNING :  DO NOT ALTER SEQUENCE
        ReduceEnergy();

        ShowMysteryBoxRewardsOrEndScreen();
    }
	
	/// <summary>
	/// Sent when leaving for the next level and when restarting after a win.
	/// </summary>
	private void ReportWinToAnalytics()
    {
        analytics.MissionCompletedEvent(GetTotalCoinsEarnedInLevel(), 
                                        level.tutorialType != TutorialLevel.TutorialLevelType.NONE,
                                        GameDefinitions.objectives[levelData.config.gameMode],
                                        level.id,
                                        levelData.config.id,
                                        game.mealsEaten,
                                        (levelData.config.gameMode == GameDefinitions.GameModes.RIOT), 
                                        game.angeredPatrons.Count,
                                        level.oneStarScore,
                                        level.twoStarsScore,
                                        level.threeStarsScore,
                                        levelData.currentStarIndex,
                                        initialLevelNumberOfStarsOnStart,
                                        numberOfRevivesUsed,
                                        reviveRVwatch);
    }

    /// <summary>
    /// Reports an abandoned level with the fixed reason "QUIT". In event mode the event name
    /// replaces the level id.
    /// </summary>
    public void ReportQuitToAnalytics()
    {

        string eventName = level.id;
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE && availableEventData.Count > 0)
        {
            eventName = _availableEventData.id + "_" + _availableEventData.name;
        }

        analytics.MissionAbandonedEvent(level.tutorialType != TutorialLevel.TutorialLevelType.NONE,
                                        GameDefinitions.objectives[levelData.config.gameMode],
                                        eventName,
                                        levelData.config.id,
                                        game.mealsEaten,
                                        (levelData.config.gameMode == GameDefinitions.GameModes.RIOT),
                                        game.angeredPatrons.Count,
                                        level.oneStarScore,
                                        level.twoStarsScore,
                                        level.threeStarsScore,
                                        "QUIT",
                                        initialLevelNumberOfStarsOnStart,
                                        numberOfRevivesUsed,
                                        reviveRVwatch);

    }
    /// <summary>
    /// Energy is checked by one-based level number. For example, list index 4 checks level 5, and a
    /// level missing from the list checks 0. Event mode always charges one energy. It relies on
    /// `mapConfigData` having been set in StartGamePlay.
    /// </summary>
    public void ReduceEnergy()
    {
        int levelIndex = mapConfigData.levelNames.IndexOf(game.level.id);
        if (mapStateModel.isEnergySystemEnabled(levelIndex + 1) || level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            energySystemService.ConsumeEnergy(1);
        }
    }
    /// <summary>
    /// Reads the box counts from the inventory. With none, the end screen shows. After a failure,
    /// both counts are zeroed and the end screen shows. After a win, regular boxes open before
    /// premium ones, one per call; OnRewardOpened re-enters when each reward modal closes, and the
    /// end screen appears once both counts read below 1.
    /// </summary>
    private void ShowMysteryBoxRewardsOrEndScreen()
    {
        string regularMysteryBoxName = "MysteryBox";
        string premiumMysteryBoxName = "MysteryBoxPremium";
        int numberOfRegularMysteryBoxCollected = inventoryStateModel.GetQuantity(regularMysteryBoxName);
        int numberOfPremiumMysteryBoxCollected = inventoryStateModel.GetQuantity(premiumMysteryBoxName);

        //if no mysteryboxes collected show end screen
        if (numberOfRegularMysteryBoxCollected < 1 && numberOfPremiumMysteryBoxCollected < 1)
        {
            ShowEndScreen(levelEndCause);
            return;
        }
        //if fail and already got reward on map show endscreen
        if (levelEndCause != LevelEndCause.WIN)
        {
            if (numberOfRegularMysteryBoxCollected > 0 || numberOfPremiumMysteryBoxCollected > 0)
            {
                inventoryStateModel.SetQuantity(regularMysteryBoxName, 0);
                inventoryStateModel.SetQuantity(premiumMysteryBoxName,0);
                ShowEndScreen(levelEndCause);
                return;
            }        
        }

        if (numberOfRegularMysteryBoxCollected > 0)
        {
            // Switches to SHOWING_ENDSCREEN before the box opens, so no gameplay state is active
            // while the reward modal runs.
            SwitchState(State.SHOWING_ENDSCREEN); 
            ItemConfigData itemConfigData = itemConfigModel.GetItem(regularMysteryBoxName);
            openMysteryBoxSignal.Dispatch(itemConfigData);
            return;
        }
        if (numberOfPremiumMysteryBoxCollected > 0)
        {
            SwitchState(State.SHOWING_ENDSCREEN); 
            ItemConfigData itemConfigData = itemConfigModel.GetItem(premiumMysteryBoxName);
            openMysteryBoxSignal.Dispatch(itemConfigData);
            return;
        }

    }
    private void OnRewardOpened()
    {
        ShowMysteryBoxRewardsOrEndScreen();
    }
    /// <summary>
    /// In event mode the event score is saved before the end screen is requested.
    /// </summary>
    private void ShowEndScreen( LevelEndCause reason )
    {
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            SaveEventModeProgress();
        }
        SwitchState(State.SHOWING_ENDSCREEN);
        showEndScreen.Dispatch( reason );
    }

	#region END_LEVEL_REQUIREMENTS
    /// <summary>
    /// Compares the star index with the level's star count. Once they are equal, OnIncreaseScore
    /// awards no further stars.
    /// </summary>
    private bool lastStarReached()
    {
        return levelData.currentStarIndex == levelData.maxStars;
    }

    /// <summary>
    /// The meal threshold for the next star, indexed by the current star index.
    /// </summary>
    private int getPointsUntilNextStar()
    {
        return levelData.pointsUntilNextStar[levelData.currentStarIndex];
    }

    /// <summary>
    /// Allows a new blink only when the cooldown has expired (within 0.001) and fewer than the
    /// configured maximum patrons are blinking.
    /// </summary>
    public bool canNextPatronStartBlinking()
    {
        return timeUntilNextPatronAllowedToBlink <= 0.001f && numPatronsBlinking < levelData.config.maxPatronsBlinking;
    }

    /// <summary>
    /// Called whenever a patron leaves, whether or not it was blinking. At 0 it logs an error and
    /// leaves the count at 0. For example, with a maximum of 2, a count going from 2 to 1 re-arms
    /// the cooldown with a random value.
    /// </summary>
    public void decreaseBlinkingPatrons()
    {
        if (numPatronsBlinking > 0)
        {
            numPatronsBlinking--;
            if (numPatronsBlinking < levelData.config.maxPatronsBlinking)
            {
                timeUntilNextPatronAllowedToBlink = GetRandomTimeBetweenPatronDisappearances();
            }
        }
        else
        {
            Debug.LogError("ERROR: number of blinking patrons less than 0!");
        }
    }
	#endregion
    /// <summary>
    /// A revive is offered only when a rewarded ad is ready and the match is still Playing. The
    /// failure paths above leave the status at Playing. Each offer increments
    /// `levelData.reviveCounter`.
    /// </summary>
    private bool TryOpenRevive()
    {
        if (rewardedAds.IsAdReady())
        {    
            if (matchStatus == MatchStatus.Playing)
            {
				levelData.reviveCounter++;
                return true;
            }
            else
            {
                Debug.LogError("Revive tried while MatchStatus is not Playing");
                crashTools.AddBreadCrumb("Game_TryOpenRevive_MatchStatus_Is_Not_Playing");
            }
        }
		return false;
    }
	
	private void MakeSpaghetti()
	{
	}
	
	public void AddAnimationGroupOptimizer(AnimationGroupOptimizer optimizer)
	{
		animationGroupOptimizers.Add(optimizer);
	}
	
}
