/*
 * Runs in-level tutorial popups. The level configuration supplies an ordered list of steps and a
 * level type, and game signals then decide when the next step begins or when the active one ends.
 * StartNextStep and StartUnsequencedStep set the balloon text, the pointer and the overlay flags
 * for one step, then launch a coroutine that waits, plays the popup animations, places and pulses
 * a hand or arrow, and dispatches tutorialStepStarted. That dispatch, and the finish dispatch from
 * CurrentStepFinished, add per-frame overlay fades to the updater delegate that Update calls, and
 * the completed fade-in is what pauses the game. Only one step is active at a time: currentStep
 * must be NONE before another can start, and CurrentStepFinished sets it back to NONE, advances
 * the index for sequenced steps and restores any element it moved along z.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TabTale;
public class TutorialLevel : GameView
{
    /// <summary>
    /// Signals and services are injected. Each listener is added in Start, or in Awake for
    /// setupTutorialInLevel, and is removed in OnDestroy, so adding a signal here means editing
    /// both places.
    /// </summary>
    [Inject]
    public FeedingStarted feedingStarted
    {
        get;
        set;
    }

    [Inject]
    public SetupTutorialInLevel setupTutorialInLevel
    {
        get;
        set;
    }

    [Inject]
    public AlertWatcher alertWatcher
    {
        get;
        set;
    }

    [Inject]
    public GameplayStarted gameplayStarted
    {
        get;
        set;
    }

    [Inject]
    public TutorialStepStarted tutorialStepStarted
    {
        get;
        set;
    }

    [Inject]
    public TutorialStepFinished tutorialStepFinished
    {
        get;
        set;
    }

    [Inject]
    public SuppressedWatcherAlert suppressedWatcherAlert
    {
        get;
        set;
    }

    [Inject]
    public TomRunStarted tomRunStarted
    {
        get;
        set;
    }

    [Inject]
    public TomDanceEnded tomDanceEnded
    {
        get;
        set;
    }

    [Inject]
    public TutorialInvisibilityPowerupSpawned tutorialInvisibilityPowerupSpawned
    {
        get;
        set;
    }

    [Inject]
    public PowerUpStarted powerUpStarted
    {
        get;
        set;
    }

    [Inject]
    public LevelTogglePause levelTogglePause
    {
        get;
        set;
    }

    [Inject]
    public PatronStartedBlinking patronStartedBlinking
    {
        get;
        set;
    }

    [Inject]
    public PatronLeft patronLeft
    {
        get;
        set;
    }

    [Inject]
    public ShowEndScreen showEndScreen
    {
        get;
        set;
    }

    [Inject]
    public DeltaDNAEventsService analytics
    {
        get;
        set;
    }

    [Inject]
    public LevelWon levelWon
    {
        get;
        set;
    }

    [Inject]
    public WatcherSpreadingNormalBeam watcherSpreadingNormalBeam
    {
        get;
        set;
    }

    [Inject]
    public WatcherSpreadingAlertBeam watcherSpreadingAlertBeam
    {
        get;
        set;
    }

    [Inject]
    public WatcherWarningShown watcherWarningShown
    {
        get;
        set;
    }

    [Inject]
    public Caught caught
    {
        get;
        set;
    }

    [Inject]
    public PatronVisuallyAngeredAtTheBeginningLevel patronVisuallyAngeredAtTheBeginningLevel
    {
        get;
        set;
    }

    [Inject]
    public TutorialOdiePowerupSpawned tutorialOdiePowerupSpawned
    {
        get;
        set;
    }

    [Inject]
    public PowerUpBlink powerUpBlink
    {
        get;
        set;
    }

    [Inject]
    public HeroSavedFromBeam heroSavedFromBeam
    {
        get;
        set;
    }

    [Inject]
	public LevelTimeDroppedBelowTutorialLimit levelTimeDroppedBelowTutorialLimit
	{
		get;
		set;
	}

    [Inject]
    public LevelFailed levelFailed
    {
        get;
        set;
    }

    [Inject]
    public PatronBlockingStarted patronBlockingStarted
    {
        get;
        set;
    }

    [Inject]
    public TutorialLevelAnimInFinised tutorialLevelAnimInFinised
    {
        get;
        set;
    }

    [Inject]
    public TutorialLevelAnimOutFinised tutorialLevelAnimOutFinised
    {
        get;
        set;
    }

    /// <summary>
    /// Remembers whether the in-game lives step has been shown. HEARTS_1 sets it, and
    /// OnGameplayStarted reads it so that step is offered only once.
    /// </summary>
    [Inject]
    public MapStateModel mapStateModel
    {
        get;
        set;
    }

    /// <summary>
    /// Receives a breadcrumb when StartNextStep is asked for a step past the end of the configured
    /// list.
    /// </summary>
    [Inject]
    public ICrashTools crashTools
    {
        get;
        set;
    }

    /// <summary>
    /// Set from the level configuration. OnGameplayStarted and each signal handler compare against
    /// it, so a step can be triggered only in a level of the matching type.
    /// </summary>
    public enum TutorialLevelType
    {
        NONE,
        MAIN, 			// 1
        ANGER, 			// 2
        TIMER, 			// 3
        SUMMON_TOM,		// 4
        POWERUP_INVISIBILITY,	// 5
        STOP_LEAVING, 		// 6
        HUNGER,			// 7
        HEARTS,			// 8
        BEAM,			// 9
        POWERUP_ODIE,		// 10
        NO_FOOD			// 11
    };

    /// <summary>
    /// StartNextStep handles the values up to HUNGER_STEP_1 and takes them from the configured list
    /// in order. The UNSEQUENCED_ and REMINDER_ values are started only through
    /// StartUnsequencedStep and never move currentStepIndex.
    /// </summary>
    public enum TutorialStep
    {
        NONE,
        MAIN_STEP_1,
        TIMER_STEP_1,
        BEAM_1,
        BEAM_2,
        BEAM_3,
        BEAM_4,
        ANGER_STEP_1,
        ANGER_STEP_2,
        ANGER_STEP_3,
        POWERUP_INVISIBILITY_STEP_1,
        POWERUP_INVISIBILITY_STEP_2,
        SUMMON_TOM_STEP_1,
        SUMMON_TOM_STEP_2,
        NO_FOOD_STEP_1,
        STOP_LEAVING_STEP_1,
        STOP_LEAVING_STEP_2,
        POWERUP_ODIE_STEP_1,
        HEARTS_1,
        HUNGER_STEP_1,
        UNSEQUENCED_STEP_WARNING,
        UNSEQUENCED_STEP_RED_BEAM,
        UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY,
        UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY,
        UNSEQUENCED_STEP_NO_FOOD,
        UNSEQUENCED_STEP_LEAVING,
        REMINDER_TIME_BELOW_TUT_LIMIT,
        REMINDER_LEVEL_FAILED_DUE_TIME_OUT
    };

    /// <summary>
    /// Update invokes this delegate once per frame. Fades and the blink watcher attach to it with
    /// += and detach themselves with -= when done.
    /// </summary>
    delegate void Updater();

    /// <summary>
    /// Starts as Empty, so the multicast delegate never becomes null when every fade has removed
    /// itself and Update can always call it.
    /// </summary>
    Updater updater;

    public Text baloonText;
    public Transform tutorialHand;
    public Transform tutorialArrow;

    public RectTransform timerRectTransform;
    public RectTransform hungerBarRectTransform;
    public RectTransform summonTomButtonRectTransform;
	public Transform headAndBaloon;
	/// <summary>
	/// Matched by GameObject name in SetHeadAndBaloonPosOnHolder. The first match wins.
	/// </summary>
	public List<Transform> tutorialPostionLocators = new List<Transform>();

    public Animator TutorialGameAnimator, TutorialTomAnimator;

    public Image overlayMask;

    /// <summary>
    /// The alpha changes by 0.5 per unscaled second and the cap is 0.4, so a full fade in or out
    /// takes about 0.8 seconds.
    /// </summary>
    private float currentOverlayAlpha = 0, fadeStepOvelayAlpha = 0.5f, fadeLimitOverlayAlpha = 0.4f;

    private TutorialLevelType currentLevelType = TutorialLevelType.NONE;
    private TutorialStep currentStep = TutorialStep.NONE;
    /// <summary>
    /// Indexes steps. It moves forward only when a sequenced step finishes, and it is reset to 0 in
    /// OnGameplayStarted.
    /// </summary>
    private int currentStepIndex = 0;

	public List<RectTransform> tutorialPointersPosHolders = new List<RectTransform>();

    /// <summary>
    /// The next six flags are set per step in the StartNextStep and StartUnsequencedStep cases.
    /// They are read by the fade methods, OnTutorialStepStarted/Finished and OnClickHandlerOverlay.
    /// Most are cleared by the code that reads them, not at step start.
    /// </summary>
    private bool enableOverlayMask = false;
    private bool pauseGameInThisStep = false;
    private bool enableClickOnOverlay = false;
    private bool finishStepOnClickOnOverlay = false;
    private bool killPulsar = false;
    /// <summary>
    /// When true, finishing the current step schedules the next one after 0.5 unscaled seconds and
    /// keeps the overlay up in between. It is used by BEAM_2.
    /// </summary>
    private bool relatedWithNextStep = false;
    private bool allStepsInLevelFinished = false;
    private List<TutorialStep> steps = new List<TutorialStep>();
    /// <summary>
    /// Holds every step ever passed to StartUnsequencedStep. CurrentStepFinished tests membership
    /// here to decide whether a step advances the sequence.
    /// </summary>
    private List<TutorialStep> unsequencedSteps = new List<TutorialStep>();
    /// <summary>
    /// Reminder steps go here so CurrentStepFinished leaves them out of finishedUnsequencedSteps.
    /// </summary>
    private List<TutorialStep> reminders = new List<TutorialStep>();
    private List<TutorialStep> finishedSteps = new List<TutorialStep>();
    private List<TutorialStep> finishedUnsequencedSteps = new List<TutorialStep>();
    /// <summary>
    /// Steps that moved featuredElement along z. On finish, a step found here gets
    /// featuredElement's z set back to memorizedZ.
    /// </summary>
    private List<TutorialStep> stepsForReturnFeaturedElemntInNormal = new List<TutorialStep>();

	public GameObject tomHead;

    /// <summary>
    /// Kept so CurrentStepFinished can stop a step whose start delay has not yet elapsed.
    /// autoDismissCoroutine is kept for the same reason.
    /// </summary>
    IEnumerator currentStepCoroutine;
    IEnumerator autoDismissCoroutine;
    /// <summary>
    /// Filled by the timer, hunger and summon steps from the target's size before being passed to
    /// the start coroutine.
    /// </summary>
    float offsetX = 0, offsetY = 0;

    Transform patronPos;
    Transform angredPatronVisualEffects;
    /// <summary>
    /// Only one featured element and saved z exist at a time, so a step that moves a new element
    /// overwrites the previous pair.
    /// </summary>
    float memorizedZ;
    Transform featuredElement;
    Transform warningMarkTransform;
    Transform beamTransform;
    Transform spawnedTutorialPowerup;

    Patron leavingPatron;

    /// <summary>
    /// Scratch vectors reused for position edits to avoid allocating a new one each time.
    /// </summary>
    Vector3 tmpPos = new Vector3();
    Vector3 newPos = new Vector3();

    bool powerupBlinkStarted;

    protected override void Awake()
    {
        // Subscribes to setup here, earlier than the other listeners in Start, so a configuration
        // dispatched before Start still reaches this view.
        base.Awake();
        updater = Empty;
		setupTutorialInLevel.AddListener(OnSetupTutorialInLevel);
    }

    protected override void Start()
    {
        base.Start();
        feedingStarted.AddListener(OnFeedingStarted);
        alertWatcher.AddListener(OnAlertWatcher);
        gameplayStarted.AddListener(OnGameplayStarted);

        tomRunStarted.AddListener(OnTomRunStarted);
        tomDanceEnded.AddListener(OnTomDanceEnded);

        tutorialInvisibilityPowerupSpawned.AddListener(OnTutorialInvisibilityPowerupSpawned);
        powerUpStarted.AddListener(OnPowerUpStarted);

        tutorialStepStarted.AddListener(OnTutorialStepStarted);
        tutorialStepFinished.AddListener(OnTutorialStepFinished);

        patronStartedBlinking.AddListener(OnPatronStartedBlinking);
        patronLeft.AddListener(OnPatronLeft);

        showEndScreen.AddListener(OnShowEndScreen); 

        levelWon.AddListener(OnLevelWon);

        watcherSpreadingNormalBeam.AddListener(OnWatcherSpreadingNormalBeam);
        watcherSpreadingAlertBeam.AddListener(OnWatcherSpreadingAlertBeam);
        watcherWarningShown.AddListener(OnWatcherWarningShown);
        caught.AddListener(OnCaught);
        patronVisuallyAngeredAtTheBeginningLevel.AddListener(OnPatronVisuallyAngeredAtTheBeginningLevel);
        powerUpBlink.AddListener(OnPowerUpBlink);
        heroSavedFromBeam.AddListener(OnHeroSavedFromBeam);
		levelTimeDroppedBelowTutorialLimit.AddListener(OnLevelTimeDroppedBelowTutorialLimit);
        levelFailed.AddListener(OnLevelFailed);
        patronBlockingStarted.AddListener(OnPatronBlockingStarted);
        tutorialOdiePowerupSpawned.AddListener(OnTutorialOdiePowerupSpawned);

        tutorialLevelAnimInFinised.AddListener(OnTutorialLevelAnimInFinised);
        tutorialLevelAnimOutFinised.AddListener(OnTutorialLevelAnimOutFinised);

        powerupBlinkStarted = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        feedingStarted.RemoveListener(OnFeedingStarted);
        setupTutorialInLevel.RemoveListener(OnSetupTutorialInLevel);
        alertWatcher.RemoveListener(OnAlertWatcher);
        gameplayStarted.RemoveListener(OnGameplayStarted);
        tomRunStarted.RemoveListener(OnTomRunStarted);
        tomDanceEnded.RemoveListener(OnTomDanceEnded);
        tutorialInvisibilityPowerupSpawned.RemoveListener(OnTutorialInvisibilityPowerupSpawned);
        powerUpStarted.RemoveListener(OnPowerUpStarted);

        tutorialStepStarted.RemoveListener(OnTutorialStepStarted);
        tutorialStepFinished.RemoveListener(OnTutorialStepFinished);

        patronStartedBlinking.RemoveListener(OnPatronStartedBlinking);
        patronLeft.RemoveListener(OnPatronLeft);

        showEndScreen.RemoveListener(OnShowEndScreen);

        levelWon.RemoveListener(OnLevelWon);

        watcherSpreadingNormalBeam.RemoveListener(OnWatcherSpreadingNormalBeam);
        watcherSpreadingAlertBeam.RemoveListener(OnWatcherSpreadingAlertBeam);
        watcherWarningShown.RemoveListener(OnWatcherWarningShown);
        caught.RemoveListener(OnCaught);
        patronVisuallyAngeredAtTheBeginningLevel.RemoveListener(OnPatronVisuallyAngeredAtTheBeginningLevel);
        powerUpBlink.RemoveListener(OnPowerUpBlink);
        heroSavedFromBeam.RemoveListener(OnHeroSavedFromBeam);
		levelTimeDroppedBelowTutorialLimit.RemoveListener(OnLevelTimeDroppedBelowTutorialLimit);
        levelFailed.RemoveListener(OnLevelFailed);
        patronBlockingStarted.RemoveListener(OnPatronBlockingStarted);
        tutorialOdiePowerupSpawned.RemoveListener(OnTutorialOdiePowerupSpawned);

        tutorialLevelAnimInFinised.RemoveListener(OnTutorialLevelAnimInFinised);
        tutorialLevelAnimOutFinised.RemoveListener(OnTutorialLevelAnimOutFinised);
    }

    void Empty() { }

    void Update()
    {
        // Runs whatever fades or watchers are currently attached to updater, plus Empty.
        updater();
    }

    /// <summary>
    /// Returns the first holder whose GameObject name equals holderName, or null when none matches.
    /// </summary>
    Transform FindTutorialPointerLocator(string holderName)
    {
        for (int i = 0; i < tutorialPointersPosHolders.Count; i++)
        {
            if (tutorialPointersPosHolders[i].gameObject.name == holderName)
            {
                return tutorialPointersPosHolders[i].transform;
            }
        }
        return null;
    }

    /// <summary>
    /// When no locator has this name, the head and balloon stay where the previous step put them.
    /// </summary>
    void SetHeadAndBaloonPosOnHolder(string holderName)
    {
        for (int i = 0; i < tutorialPostionLocators.Count; i++)
        {
            if (tutorialPostionLocators[i].gameObject.name == holderName)
            {
                headAndBaloon.position = tutorialPostionLocators[i].position;
                break;
            }
        }
    }

    /// <summary>
    /// Polled every frame after OnPatronStartedBlinking. The step starts only once the patron's
    /// visual has shrunk to a y scale below 0.001, and the watcher then detaches itself so the step
    /// starts once.
    /// </summary>
    void WaitToPatronReallyStartBlinking()
    {
        if (leavingPatron.visual.localScale.y < 0.001f)
        {
            StartNextStep();
            updater -= WaitToPatronReallyStartBlinking;
        }
    }

    /// <summary>
    /// Attached by OnTutorialStepStarted. It raises the overlay alpha each frame until the cap,
    /// then applies the step's pause and click settings and detaches itself.
    /// </summary>
    void FadeInOverlay()
    {
        if (!overlayMask.gameObject.activeSelf)
        {
            overlayMask.gameObject.SetActive(true);
        }

        // Unscaled delta keeps the fade running while the game is paused. At 60 fps each frame
        // adds about 0.5 × 0.0167 ≈ 0.008.
        currentOverlayAlpha += fadeStepOvelayAlpha * Time.unscaledDeltaTime;

        if (currentOverlayAlpha >= fadeLimitOverlayAlpha)
        {
            currentOverlayAlpha = fadeLimitOverlayAlpha;

            // The pause waits until the overlay is fully shown. The isPaused check keeps an
            // already paused game from being toggled back.
            if (pauseGameInThisStep && !Game.game.isPaused)
            {
                levelTogglePause.Dispatch(true);
            }

            // The overlay becomes clickable only once fully faded in, so OnClickHandlerOverlay
            // cannot end a step mid-fade.
            if (enableClickOnOverlay)
            {
                overlayMask.gameObject.GetComponent<Button>().interactable = true;
            }

            updater -= FadeInOverlay;
        }

        Color tmpColor = new Color(overlayMask.color.r, overlayMask.color.g, overlayMask.color.b, currentOverlayAlpha);
        overlayMask.color = tmpColor;
    }

    /// <summary>
    /// Attached by OnTutorialStepFinished. It unpauses and disables clicks on the first frame, then
    /// lowers the alpha and deactivates the overlay at zero.
    /// </summary>
    void FadeOutOverlay()
    {
        // Clearing pauseGameInThisStep here makes the unpause happen once, even though this method
        // runs on every frame of the fade.
        if (pauseGameInThisStep && Game.game.isPaused)
        {
            levelTogglePause.Dispatch(false);
            pauseGameInThisStep = false;
        }

        if (enableClickOnOverlay)
        {
            overlayMask.gameObject.GetComponent<Button>().interactable = false;
            enableClickOnOverlay = false;
        }

        currentOverlayAlpha -= fadeStepOvelayAlpha * Time.unscaledDeltaTime;

        if (currentOverlayAlpha <= 0)
        {
            currentOverlayAlpha = 0;
            updater -= FadeOutOverlay;
            // Clearing the flag means a later step must set enableOverlayMask again to get an
            // overlay.
            enableOverlayMask = false;
        }

        Color tmpColor = new Color(overlayMask.color.r, overlayMask.color.g, overlayMask.color.b, currentOverlayAlpha);
        overlayMask.color = tmpColor;

        // The exact comparison is safe because the alpha was clamped to 0 just above.
        if (overlayMask.gameObject.activeSelf && currentOverlayAlpha == 0)
        {
            overlayMask.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places pointer at targetTransform plus an offset and returns false when there is no pointer.
    /// The callers ignore the result. The offset parameters shadow the offsetX/offsetY fields.
    /// </summary>
    bool SetPointerWithOffset(Transform targetTransform = null, GameObject pointer = null, float offsetX = 0, float offsetY = 0)
    {
        if (pointer != null)
        {
            // A target on the UI layer is placed by localPosition so it shares the pointer's
            // canvas space. Any other target is placed by world position.
            bool isUI = (targetTransform.gameObject.layer == LayerMask.NameToLayer("UI")) ? true : false; //Check if sets pointer to another pointer (which is on UI layer) or to another object (which is on Default layer)

            newPos = (isUI) ? targetTransform.localPosition : targetTransform.position;

            newPos.x += offsetX;
            newPos.y += offsetY;
            // z is forced to 0 so the pointer sits on a fixed plane whatever depth the target has.
            newPos.z = 0;

            if (isUI)
            {
                pointer.transform.localPosition = newPos;
            }
            else
            {
                pointer.transform.position = newPos;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so time spent paused does not count toward the dismiss
    /// delay.
    /// </summary>
    IEnumerator AutoDismiss(float autoDismissTime)
    {
        yield return new WaitForSeconds(autoDismissTime);

        CurrentStepFinished();
    }

    IEnumerator WaitToStartNextStepScaledTime(float delay)
    {
        yield return new WaitForSeconds(delay);

        StartNextStep();
    }

    /// <summary>
    /// Polls unscaledTime every frame so the delay still elapses while the game is paused.
    /// </summary>
    IEnumerator WaitToStartNextStepUnscaledTime(float delay)
    {
        float start = Time.unscaledTime;
        while (Time.unscaledTime < start + delay)
        {
            yield return null;
        }

        StartNextStep();
    }

    /// <summary>
    /// Shows a step after a delay measured in unscaled time. It sizes the balloon, fires the
    /// popup-in and talking triggers, arms the auto-dismiss, places the pointer, dispatches
    /// tutorialStepStarted, and pulses the pointer one unscaled second later.
    /// </summary>
    IEnumerator StartTutorialStepWithUnscaledTime(float time, float autoDismissTime = 0, Transform targetTransform = null, GameObject pointer = null, float offsetX = 0, float offsetY = 0)
    {
        float start = Time.unscaledTime;
        // With time 0 the loop never yields, so everything up to the pointer wait runs inside the
        // StartCoroutine call itself.
        while (Time.unscaledTime < start + time)
        {
            yield return null;
        }

		tutorialBaloon.CalculateAndSetHeight();

        TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupIn");
        TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");

        // An autoDismissTime of 0 leaves the step open until a click on the overlay or a game
        // signal calls CurrentStepFinished.
        if (autoDismissTime > 0)
        {
            autoDismissCoroutine = AutoDismiss(autoDismissTime);
            StartCoroutine(autoDismissCoroutine);
        }

        SetPointerWithOffset(targetTransform, pointer, offsetX, offsetY);

        // Listeners include OnTutorialStepStarted, which starts the overlay fade-in when the step
        // enabled the mask.
        tutorialStepStarted.Dispatch(currentStep);

        if (pointer != null)
        {
            start = Time.unscaledTime;

            while (Time.unscaledTime < start+1)
            {
                yield return null;
            }

            // This variant passes true to StartPulse, while the scaled variant passes false.
            pointer.GetComponent<Pulsar>().StartPulse(true);
        }
    }

	/// <summary>
	/// Its height is recomputed after the text is set and before the popup animates in.
	/// </summary>
	public TutorialBaloon tutorialBaloon;

    /// <summary>
    /// Same sequence as the unscaled variant, but all waits use scaled time, so a paused game holds
    /// the step back.
    /// </summary>
    IEnumerator StartTutorialStepWithScaledTime(float time, float autoDismissTime = 0, Transform targetTransform = null, GameObject pointer = null, float offsetX = 0, float offsetY = 0)
    {
        // Even a 0-second WaitForSeconds yields at least one frame before the step appears.
        yield return new WaitForSeconds(time);

		tutorialBaloon.CalculateAndSetHeight();

        TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupIn");
        TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");

        if (autoDismissTime > 0)
        {
            autoDismissCoroutine = AutoDismiss(autoDismissTime);
            StartCoroutine(autoDismissCoroutine);
        }

        SetPointerWithOffset(targetTransform, pointer, offsetX, offsetY);

        tutorialStepStarted.Dispatch(currentStep);
        if (pointer != null)
        {
            yield return new WaitForSeconds(1);
            pointer.GetComponent<Pulsar>().StartPulse(false);
        }
    }

    /// <summary>
    /// Starts steps[currentStepIndex] only when no step is active and the list is not exhausted.
    /// Each case sets text, locator, pointer target and overlay flags, then the shared tail logs
    /// analytics and starts the chosen coroutine.
    /// </summary>
    void StartNextStep()
    {
        // An index at or past the end still passes this test so that it can be logged and reported
        // below instead of reading outside the list.
        if (currentStep == TutorialStep.NONE && !allStepsInLevelFinished && (currentStepIndex >= steps.Count || !isFinishedStep(steps[currentStepIndex])))
        {

            if (currentStepIndex >= steps.Count)
            {
                Debug.LogError("Trying to StartNextStep in TutorialLevel with currentStepIndex which is higher of length of list steps ! Preventing OutOfRange exception.");
                crashTools.AddBreadCrumb("TutorialLevel_CurrentStepIndex_Higher_Of_Length_Of_List_Steps");
                return;
            }

            currentStep = steps[currentStepIndex];
            // Every step starts at the default locator, and most cases then move the head and
            // balloon to their own locator.
            SetHeadAndBaloonPosOnHolder("default_tut_locator");
            switch (currentStep)
            {
                case TutorialStep.MAIN_STEP_1:
                    baloonText.text = GameLocalization.Get("tutorialLevelMainStep1");

                    // Random.Range with int arguments excludes the upper bound. For example, with
                    // 3 patrons the index is 0, 1 or 2.
                    int index = 0;
                    if (Game.game.allPatrons.Count > 1)
                    {
                        index = Random.Range(0, Game.game.allPatrons.Count);
                    }

                    patronPos = Game.game.allPatrons[index];

                    suppressedWatcherAlert.Dispatch();

                    currentStepCoroutine = StartTutorialStepWithScaledTime(0, 0, patronPos, tutorialHand.gameObject, 0.1f, 1f);
                    break;
                case TutorialStep.ANGER_STEP_1:
                    SetHeadAndBaloonPosOnHolder("ANGER_STEP_1_tut_locator");
					baloonText.text = "Angry customers draw attention! Don't let them warn Jon!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -120f));

                    // Moves the angry effect 100 units lower on z for this step. Recording the
                    // step makes CurrentStepFinished restore memorizedZ. For example, z 5 becomes
                    // -95 and later returns to 5.
                    memorizedZ = angredPatronVisualEffects.position.z;
                    featuredElement = angredPatronVisualEffects;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = angredPatronVisualEffects.position;
                    tmpPos.z -= 100;
                    angredPatronVisualEffects.position = tmpPos;

                    // Uses the patron and effect saved by OnAlertWatcher, which must have run
                    // first.
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 0, patronPos, tutorialArrow.gameObject, 0.08f, 1f);
                    // Overlay, pause and click-to-finish are all on, so this step waits paused
                    // until the player taps the overlay.
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.ANGER_STEP_2:
                    SetHeadAndBaloonPosOnHolder("ANGER_STEP_2_tut_locator");
                    baloonText.text = GameLocalization.Get("tutorialLevelAngerStep2");

                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.ANGER_STEP_3:
                    SetHeadAndBaloonPosOnHolder("ANGER_STEP_3_tut_locator");
                    baloonText.text = "See... red beam, go to your seat, You'll be safe!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 140f));

                    // Uses beamTransform found in OnGameplayStarted. The beam moves only 1.4 units
                    // on z here, compared with 100 in BEAM_2.
                    memorizedZ = beamTransform.position.z;
                    featuredElement = beamTransform;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = beamTransform.position;
                    tmpPos.z -= 1.4f;
                    beamTransform.position = tmpPos;

                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0.1f, 0, FindTutorialPointerLocator("ANGER_STEP_3_pointer_locator"), tutorialArrow.gameObject, 0, 0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.TIMER_STEP_1:
                    baloonText.text = GameLocalization.Get("tutorialLevelTimerStep1");
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -45f));
                    // The arrow sits one width right and one height below the timer's local
                    // position. For example, a 200×80 timer gives offsets (200, -80). The popup
                    // waits 1 scaled second and auto-dismisses after 5.
                    offsetX = timerRectTransform.GetWidth();
                    offsetY = -timerRectTransform.GetHeight();
                    currentStepCoroutine = StartTutorialStepWithScaledTime(1, 5, timerRectTransform, tutorialArrow.gameObject, offsetX, offsetY);
                    break;
                case TutorialStep.SUMMON_TOM_STEP_1:
                    SetHeadAndBaloonPosOnHolder("SUMMON_TOM_STEP_1_tut_locator");
                    baloonText.text = GameLocalization.Get("tutorialLevelSummonTomStep1");
                    tutorialHand.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -35f));
                    offsetX = -summonTomButtonRectTransform.GetWidth() + 95;
                    offsetY = -summonTomButtonRectTransform.GetHeight() + 5;
                    // The pointer offset is shifted from the button's size by fixed amounts, here
                    // +95 on x and +5 on y.
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 0, summonTomButtonRectTransform, tutorialHand.gameObject, offsetX, offsetY);
                    // The game pauses but clicks on the overlay stay disabled, so this step ends
                    // only through OnTomRunStarted.
                    enableOverlayMask = true;
                    pauseGameInThisStep = true;
                    break;
                case TutorialStep.SUMMON_TOM_STEP_2:
                    SetHeadAndBaloonPosOnHolder("SUMMON_TOM_STEP_2_tut_locator");
                    baloonText.text = GameLocalization.Get("tutorialLevelSummonTomStep2");
                    // Hidden here and shown again by OnTutorialLevelAnimOutFinised when the popup
                    // leaves.
                    tomHead.SetActive(false);
                    currentStepCoroutine = StartTutorialStepWithScaledTime(0);
                    break;
                case TutorialStep.POWERUP_INVISIBILITY_STEP_1:
                    SetHeadAndBaloonPosOnHolder("POWERUP_STEP_1_tut_locator");
                    baloonText.text = GameLocalization.Get("tutorialLevelPowerupInvisibilityStep1");
                    // Points at the powerup saved by OnTutorialInvisibilityPowerupSpawned.
                    // OnPowerUpStarted ends the step.
                    currentStepCoroutine = StartTutorialStepWithScaledTime(0, 0, spawnedTutorialPowerup, tutorialHand.gameObject, 0.15f, 1f);
                    break;
                case TutorialStep.POWERUP_INVISIBILITY_STEP_2:
                    baloonText.text = "Your Ghost suit is waning! Be careful!";
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.POWERUP_ODIE_STEP_1:
                    SetHeadAndBaloonPosOnHolder("POWERUP_ODIE_STEP_1_tut_locator");
                    baloonText.text = "Call Odie to distract Jon!";

                    // Reads spawnedTutorialPowerup, which in this view is assigned only by
                    // OnTutorialInvisibilityPowerupSpawned.
                    memorizedZ = spawnedTutorialPowerup.position.z;
                    featuredElement = spawnedTutorialPowerup;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = spawnedTutorialPowerup.position;
                    tmpPos.z -= 100;
                    spawnedTutorialPowerup.position = tmpPos;

                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 0, spawnedTutorialPowerup, tutorialHand.gameObject, 0.15f, 0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.STOP_LEAVING_STEP_1:
                    SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    baloonText.text = "This customer’s LEAVING, tap to STOP them!";
                    // Points at the patron that OnPatronStartedBlinking stored. Feeding that same
                    // patron ends the step in OnFeedingStarted.
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 0, leavingPatron.gameObject.transform, tutorialHand.gameObject, 0.15f, 1f);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.STOP_LEAVING_STEP_2:
                    SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    baloonText.text = "Watch out! This Patron has left now, don't let another one leave!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
                    // leavingPatron here is the patron passed to OnPatronLeft.
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 0, leavingPatron.gameObject.transform, tutorialArrow.gameObject, 0.08f, 1.2f);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.HUNGER_STEP_1:
                    baloonText.text = "This is a HUNGER level, keep eating to fill the bar!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -45f));
                    offsetX = hungerBarRectTransform.GetWidth();
                    offsetY = -hungerBarRectTransform.GetHeight();
                    // The overlay is clickable, but finishStepOnClickOnOverlay stays false and
                    // there is no pause. The step closes only by its 5-second auto-dismiss or
                    // another finish call.
                    currentStepCoroutine = StartTutorialStepWithScaledTime(0.5f, 5, hungerBarRectTransform, tutorialArrow.gameObject, offsetX, offsetY);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    break;
                case TutorialStep.HEARTS_1:
                    baloonText.text = GameLocalization.Get("tutorialLevelHearts1");
                    currentStepCoroutine = StartTutorialStepWithScaledTime(0.5f);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    // Marks the lives tutorial as shown as soon as it starts, before the player
                    // dismisses it.
                    mapStateModel.SetTutorialLivesInGameShown();
                    break;
                case TutorialStep.BEAM_1:
                    // Text, locator and coroutine come from BeamTutorialStep1, and the flags
                    // follow here.
                    BeamTutorialStep1();
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.BEAM_2:
                    SetHeadAndBaloonPosOnHolder("BEAM_2_tut_locator");
                    baloonText.text = GameLocalization.Get("tutorialLevelBeamStep2");
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -120f));
                    memorizedZ = beamTransform.position.z;
                    featuredElement = beamTransform;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = beamTransform.position;
                    tmpPos.z -= 100;
                    beamTransform.position = tmpPos;
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(1f, 0, FindTutorialPointerLocator("BEAM_2_pointer_locator"), tutorialArrow.gameObject, 0, 0);
                    // Chains into BEAM_3. CurrentStepFinished schedules it and the overlay stays
                    // up between the two steps.
                    relatedWithNextStep = true;
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.BEAM_3:
                    SetHeadAndBaloonPosOnHolder("BEAM_3_tut_locator");
                    baloonText.text = GameLocalization.Get("tutorialLevelBeamStep3");
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 60f));
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0.5f, 0, FindTutorialPointerLocator("BEAM_3_pointer_locator"), tutorialArrow.gameObject, 0, 0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.BEAM_4:
                    baloonText.text = "He caught you! Told you so!";
                    currentStepCoroutine = StartTutorialStepWithScaledTime(0.5f, 0, null, null, 0, 0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.NO_FOOD_STEP_1:
                    SetHeadAndBaloonPosOnHolder("NO_FOOD_STEP_1_tut_locator");
                    baloonText.text = "This icon means that the patrons gave you all their food!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -90f));
                    // Uses the patron saved by OnPatronBlockingStarted, with the arrow 3.2 units
                    // above it.
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 0, patronPos, tutorialArrow.gameObject, 0.08f, 3.2f);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                default:
                    break;
            }
            analytics.TutorialStepStartEvent(currentStep.ToString());
            // Must come after the flags are set. With a zero unscaled delay the coroutine
            // dispatches tutorialStepStarted inside this call, and the overlay handler reads
            // enableOverlayMask at that moment.
            StartCoroutine(currentStepCoroutine);
        }
        else if (!allStepsInLevelFinished)
        {
            // Reached when a step is already active, or when the step at the current index is
            // already in finishedSteps.
            Debug.LogError("Trying to StartNextStep in TutorialLevel with currentState who is NOT NONE ! currentState: " + currentStep.ToString());
        }
    }

    /// <summary>
    /// Shows an out-of-sequence hint or reminder, but only when no step is active. Otherwise the
    /// request is dropped and not queued.
    /// </summary>
    void StartUnsequencedStep(TutorialStep step)
    {
        if (currentStep == TutorialStep.NONE)
        {
            switch (step)
            {
                case TutorialStep.UNSEQUENCED_STEP_WARNING:
                    BeamTutorialStep1(true);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_RED_BEAM:
                    SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    baloonText.text = "If you were on your seat, you wouldn't be caught!";
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 3);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY:
                    SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    baloonText.text = "Here is another one! Take it!";
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 3);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY:
                    baloonText.text = "See?! He is looking at you but he can't see you!";
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.REMINDER_TIME_BELOW_TUT_LIMIT:
                    SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    baloonText.text = "Watch the time!";
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 3);
                    // Recording reminders keeps them out of finishedUnsequencedSteps, so they are
                    // not counted as finished hints.
                    reminders.Add(step);
                    break;
                case TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT:
                    SetHeadAndBaloonPosOnHolder("REMINDER_LEVEL_FAILED_DUE_TIME_OUT_tut_locator");
                    baloonText.text = GameLocalization.Get("tutorialLevelReminderLevelFailedDueTimeOut");
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 3);
                    reminders.Add(step);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_NO_FOOD:
                    SetHeadAndBaloonPosOnHolder("NO_FOOD_STEP_1_tut_locator");
                    baloonText.text = "Patron gave you all the food.";
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 2);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_LEAVING:
                    SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    baloonText.text = "Watch out, another patron's leaving!";
                    currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, 4);
                    break;
                default:
                    break;
            }
            // Set before StartCoroutine because a zero-delay start dispatches currentStep at once.
            // Adding to unsequencedSteps is what keeps this step from advancing currentStepIndex
            // when it finishes.
            currentStep = step;
            unsequencedSteps.Add(currentStep);
            StartCoroutine(currentStepCoroutine);
        }
    }

    /// <summary>
    /// Ends the active step. It stops pending coroutines, logs completion, restores a moved
    /// element, dispatches tutorialStepFinished, records the step, animates the popup out,
    /// optionally schedules the next step and stops pointer pulses.
    /// </summary>
    void CurrentStepFinished()
    {
        if (currentStepCoroutine != null)
        {
            StopCoroutine(currentStepCoroutine);
        }

        if (autoDismissCoroutine != null)
        {
            StopCoroutine(autoDismissCoroutine);
            autoDismissCoroutine = null;
        }

        // Analytics are skipped when there is no active step, as when the end screen closes a
        // level with no popup showing.
        if (currentStep != TutorialStep.NONE)
        {
            analytics.TutorialStepCompleteEvent(currentStep.ToString());
        }

        // featuredElement must still be the element this step moved, because the restore uses the
        // single shared memorizedZ.
        if (stepsForReturnFeaturedElemntInNormal.Contains(currentStep))
        {
            tmpPos = featuredElement.position;
            tmpPos.z = memorizedZ;
            featuredElement.position = tmpPos;
        }

        // Dispatched before relatedWithNextStep is cleared below, so OnTutorialStepFinished still
        // sees it set and skips the fade-out for a chained step.
        tutorialStepFinished.Dispatch(currentStep);

        // NONE is never in unsequencedSteps, so finishing with no active step also takes this
        // branch and adds NONE to finishedSteps.
        if (!isUnsequencedStep(currentStep))
        {
            currentStepIndex++;
            finishedSteps.Add(currentStep);
        }
        else if (!finishedUnsequencedSteps.Contains(currentStep) && !reminders.Contains(currentStep))
        {
            finishedUnsequencedSteps.Add(currentStep);
        }

        currentStep = TutorialStep.NONE;

        // With an empty or completed list this flag blocks StartNextStep until OnGameplayStarted
        // clears it.
        if (currentStepIndex >= steps.Count)
        {
            allStepsInLevelFinished = true;
        }

        TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupOut");

        if (relatedWithNextStep)
        {
            // The chained step starts after 0.5 unscaled seconds. Because the fade-out was
            // skipped, the game stays paused under the overlay.
            StartCoroutine(WaitToStartNextStepUnscaledTime(0.5f));
            relatedWithNextStep = false;
        }

        StopPulsar(tutorialHand);
        StopPulsar(tutorialArrow);

        // OnClickHandlerOverlay sets killPulsar only after this method returns, so the kill
        // applies to the next finish, which then clears the flag here.
        if (killPulsar)
        {
            killPulsar = false;
        }
    }

    /// <summary>
    /// Inactive pointers are skipped. Otherwise the pulse is stopped, or killed when killPulsar is
    /// set.
    /// </summary>
    void StopPulsar(Transform pointer)
    {
        if (pointer.gameObject.activeSelf)
        {
            if (!killPulsar)
            {
                pointer.GetComponent<Pulsar>().StopPulse();
            }
            else
            {
                pointer.GetComponent<Pulsar>().KillPulse();
            }
        }
    }

    /// <summary>
    /// Clears triggers that may still be queued so they do not play when the view is next used.
    /// </summary>
    void ResetAllAnimationTriggers()
    {
        TutorialGameAnimator.ResetTrigger("TriggerTutorialMapPopupOut");
        TutorialGameAnimator.ResetTrigger("TriggerTutorialMapPopupIn");
        TutorialTomAnimator.ResetTrigger("TriggerTutorialTomTalking");
    }

    /// <summary>
    /// Shared by BEAM_1 and the warning reminder. Only the sequenced version moves the warning mark
    /// by 150 on z, because the reminder never adds itself to stepsForReturnFeaturedElemntInNormal.
    /// </summary>
    void BeamTutorialStep1(bool reminder = false)
    {
        SetHeadAndBaloonPosOnHolder("BEAM_1_tut_locator");
        baloonText.text = "Watch out for Jon, he'll see you cheating!";
        tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -95f));
        if (!reminder)
        {
            featuredElement = warningMarkTransform;
            stepsForReturnFeaturedElemntInNormal.Add(currentStep);
            memorizedZ = warningMarkTransform.position.z;
            tmpPos = warningMarkTransform.position;
            tmpPos.z -= 150;
            warningMarkTransform.position = tmpPos;
        }
        // The reminder closes itself after 2.5 seconds. The sequenced step has no auto-dismiss and
        // waits for a click.
        float autoDismissTime = (reminder) ? 2.5f : 0;
        currentStepCoroutine = StartTutorialStepWithUnscaledTime(0, autoDismissTime, FindTutorialPointerLocator("BEAM_1_pointer_locator"), tutorialArrow.gameObject, 0f, 0f);
    }

    bool isUnsequencedStep(TutorialStep step)
    {
        return unsequencedSteps.Contains(step);
    }

    bool isFinishedStep(TutorialStep step)
    {
        return finishedSteps.Contains(step);
    }

    bool isFinishedUnsequencedStep(TutorialStep step)
    {
        return finishedUnsequencedSteps.Contains(step);
    }

    /// <summary>
    /// True when every step listed before the first occurrence of step is finished. For example,
    /// with [STOP_LEAVING_STEP_1, STOP_LEAVING_STEP_2] and step 1 finished, the count is 1, which
    /// equals IndexOf = 1.
    /// </summary>
    bool allPreviousStepsFinished(TutorialStep step)
    {
        int countFinishedSteps = 0;

        foreach (TutorialStep stepInLevel in steps)
        {
            if (stepInLevel == step)
            {
                break;
            }
            else
            {
                if (isFinishedStep(stepInLevel))
                {
                    countFinishedSteps++;
                }
            }
        }

        // When step is not in the list, IndexOf returns -1 and no count can match, so the result
        // is false.
        return (countFinishedSteps == steps.IndexOf(step)) ? true : false;
    }

    /// <summary>
    /// Hooked to the overlay button. It does nothing unless the active step opted into
    /// click-to-finish.
    /// </summary>
    public void OnClickHandlerOverlay()
    {
        if (finishStepOnClickOnOverlay)
        {
            CurrentStepFinished();
            killPulsar = true;
            finishStepOnClickOnOverlay = false;
        }
    }

    /// <summary>
    /// Resets progress for a new run. MAIN, TIMER, SUMMON_TOM and HUNGER start their first step
    /// right away, and HEARTS does so only once. Other types wait for game signals.
    /// </summary>
    void OnGameplayStarted()
    {
        allStepsInLevelFinished = false;
        currentStep = TutorialStep.NONE;
        currentStepIndex = 0;

        if (currentLevelType == TutorialLevelType.MAIN || currentLevelType == TutorialLevelType.TIMER || currentLevelType == TutorialLevelType.SUMMON_TOM || currentLevelType == TutorialLevelType.HUNGER)
        {
            StartNextStep();
        }

        if (currentLevelType == TutorialLevelType.BEAM || currentLevelType == TutorialLevelType.ANGER)
        {
            // BEAM and ANGER steps later move these scene objects, which are looked up by exact
            // name.
            warningMarkTransform = GameObject.Find("Watcher_warning").transform;
            beamTransform = GameObject.Find("WatcherBeam").transform;
        }

        if (currentLevelType == TutorialLevelType.HEARTS && !mapStateModel.IsTutorialLivesInGameShown())
        {
            StartNextStep();
        }
    }

    /// <summary>
    /// Replaces the step list with the configuration's own list and does not copy it. Progress
    /// counters are reset later in OnGameplayStarted.
    /// </summary>
    void OnSetupTutorialInLevel(LevelConfigData levelConfData)
    {
        steps.Clear();
        steps = levelConfData.tutorialSteps;
        currentLevelType = levelConfData.tutorialType;
    }

    /// <summary>
    /// Winning while the main step is showing closes it.
    /// </summary>
    void OnLevelWon(bool massiveWin)
    {
        if (currentStep == TutorialStep.MAIN_STEP_1)
        {
            CurrentStepFinished();
        }
    }

    /// <summary>
    /// In STOP_LEAVING, only feeding the patron that triggered step 1 ends it. In SUMMON_TOM, any
    /// feeding ends whatever is active until step 2 is recorded as finished.
    /// </summary>
    void OnFeedingStarted(Patron patron)
    {
        if (currentLevelType == TutorialLevelType.STOP_LEAVING && currentStep == TutorialStep.STOP_LEAVING_STEP_1 && patron == leavingPatron)
        {
            CurrentStepFinished();
        }
        else if (currentLevelType == TutorialLevelType.SUMMON_TOM && !isFinishedStep(TutorialStep.SUMMON_TOM_STEP_2))
        {
            CurrentStepFinished();
        }
    }

    /// <summary>
    /// Triggers ANGER steps from an alert while step 2 is unfinished. The alerting patron and its
    /// angry effect are saved for ANGER_STEP_1. StartNextStep ignores the call while a step is
    /// showing.
    /// </summary>
    void OnAlertWatcher(Patron patron)
    {
        if (currentLevelType == TutorialLevelType.ANGER && !isFinishedStep(TutorialStep.ANGER_STEP_2))
        {
            patronPos = patron.transform;
            angredPatronVisualEffects = patron.angryFX;
            StartNextStep();
        }
    }

    /// <summary>
    /// Each normal beam can start the next BEAM step until BEAM_2 finishes. BEAM_3 then follows
    /// through the relatedWithNextStep chain.
    /// </summary>
    void OnWatcherSpreadingNormalBeam()
    {
        if (currentLevelType == TutorialLevelType.BEAM && !isFinishedStep(TutorialStep.BEAM_2))
        {
            StartNextStep();
        }
    }

    void OnWatcherSpreadingAlertBeam()
    {
    }

    /// <summary>
    /// Ends SUMMON_TOM_STEP_1 and starts the next step after 1 scaled second, so the game has
    /// resumed by then.
    /// </summary>
    void OnTomRunStarted()
    {
        if (currentLevelType == TutorialLevelType.SUMMON_TOM && !isFinishedStep(TutorialStep.SUMMON_TOM_STEP_1))
        {
            CurrentStepFinished();
            StartCoroutine(WaitToStartNextStepScaledTime(1));
        }
    }

    void OnTomDanceEnded()
    {
    }

    /// <summary>
    /// Only an invisibility powerup in the matching level triggers the step, and it is saved so the
    /// hand can point at it.
    /// </summary>
    void OnTutorialInvisibilityPowerupSpawned(Powerup powerup)
    {
        if (currentLevelType == TutorialLevelType.POWERUP_INVISIBILITY && powerup.powerType == PowerupConfigData.Type.INVISIBILITY && !isFinishedStep(TutorialStep.POWERUP_INVISIBILITY_STEP_1))
        {
            spawnedTutorialPowerup = powerup.gameObject.transform;
            StartNextStep();
        }
    }

    void OnTutorialOdiePowerupSpawned(Powerup powerup)
    {
    }

    /// <summary>
    /// Using any powerup ends the step while POWERUP_INVISIBILITY_STEP_1 is unfinished.
    /// </summary>
    void OnPowerUpStarted(Powerup powerup)
    {
        if (currentLevelType == TutorialLevelType.POWERUP_INVISIBILITY && !isFinishedStep(TutorialStep.POWERUP_INVISIBILITY_STEP_1))
        {
            CurrentStepFinished();
        }
    }

    /// <summary>
    /// The fade starts from the overlay's current alpha, and removing before adding keeps at most
    /// one FadeInOverlay attached.
    /// </summary>
    void OnTutorialStepStarted(TutorialStep step)
    {
        if (enableOverlayMask)
        {
            currentOverlayAlpha = overlayMask.color.a;
            updater -= FadeInOverlay;
            updater += FadeInOverlay; ;
        }
    }

    /// <summary>
    /// Skipped for chained steps, whose overlay and pause carry into the next step.
    /// </summary>
    void OnTutorialStepFinished(TutorialStep step)
    {
        if (enableOverlayMask && !relatedWithNextStep)
        {
            currentOverlayAlpha = overlayMask.color.a;
            updater -= FadeOutOverlay;
            updater += FadeOutOverlay;
        }
    }

    /// <summary>
    /// Stores the blinking patron and attaches the scale watcher once. Removing before adding
    /// avoids duplicate watchers.
    /// </summary>
    void OnPatronStartedBlinking(Patron patron)
    {
        if (currentLevelType == TutorialLevelType.STOP_LEAVING && !isFinishedStep(TutorialStep.STOP_LEAVING_STEP_1))
        {
            leavingPatron = patron;
            updater -= WaitToPatronReallyStartBlinking;
            updater += WaitToPatronReallyStartBlinking;
        }
    }

    /// <summary>
    /// Starts STOP_LEAVING_STEP_2 only when every earlier listed step has finished.
    /// </summary>
    void OnPatronLeft(Patron patron)
    {
        if (currentLevelType == TutorialLevelType.STOP_LEAVING && allPreviousStepsFinished(TutorialStep.STOP_LEAVING_STEP_2) && !isFinishedStep(TutorialStep.STOP_LEAVING_STEP_2))
        {
            leavingPatron = patron;
            StartNextStep();
        }
    }

    /// <summary>
    /// Closes any showing step and clears queued animation triggers before the end screen appears.
    /// </summary>
    void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
    {
        CurrentStepFinished();
        ResetAllAnimationTriggers();
    }

    void OnWatcherWarningShown()
    {
    }

    void OnCaught()
    {
    }

    void OnPatronVisuallyAngeredAtTheBeginningLevel(Patron patron)
    {

    }

    void OnPowerUpBlink(Powerup powerup)
    {
    }

    void OnHeroSavedFromBeam()
    {
    }

    void OnLevelTimeDroppedBelowTutorialLimit()
    {
    }

	void OnLevelFailed(Game.LevelEndCause endCause)
	{
        // Time-outs outside event mode show a reminder. It appears only if no other step is
        // showing.
        if (endCause == Game.LevelEndCause.FAIL_TIME_OUT && Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
		{
            StartUnsequencedStep(TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT);
		}
	}

    /// <summary>
    /// A patron that has given away all its food is saved for NO_FOOD_STEP_1's arrow.
    /// </summary>
    void OnPatronBlockingStarted(Patron patron)
    {
        if (currentLevelType == TutorialLevelType.NO_FOOD && !isFinishedStep(TutorialStep.NO_FOOD_STEP_1))
        {
            patronPos = patron.transform;
            StartNextStep();
        }
    }

	void OnTutorialLevelAnimInFinised()
	{

	}

	void OnTutorialLevelAnimOutFinised()
	{
		// Restores the head that SUMMON_TOM_STEP_2 hid, once the popup's out animation has
		// finished.
		if (!tomHead.activeSelf)
		{
			tomHead.SetActive(true);
		}
	}
}
