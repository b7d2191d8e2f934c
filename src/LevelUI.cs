/*
 * Runs the in-level HUD. Start subscribes handlers to the injected signals and OnDestroy removes
 * them; the handlers react to level setup, score, timer, hunger, power-up, revive, feeding,
 * tutorial and end-of-level events by updating texts, bars and icons and by opening modal popups.
 * Per-frame work goes through the multicast delegate updater, which Update calls every frame.
 * Handlers add frame routines with a remove-then-add pair so each routine is listed at most once,
 * and most routines remove themselves when they finish. The timer and hunger red blinks share one
 * set of blink fields, so only one of them should run at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelUI : TabTale.GameView
{
	/// <summary>
	/// A parameterless routine that Update runs each frame while it is part of updater.
	/// </summary>
	private delegate void Updater();

	#region Fields: Inspector
	public Animator objectiveMsgAnimator;
	public Text objectiveMsgText;
	public Image objectiveMsgIcon;
	public Text levelTimer;
	public Text scoreText;
	public Image clockFrozen;
	public GameObject scoreCounter;
	public Image scoreCounterIco;
	public GameObject angryCounter;
	public GameObject timerCounter;
	public GameObject hungerBar;
	public GameObject hungerArrow;
	public Image hungerFrozen;
	public Image hungerFace;
	public Sprite[] hungerfaces;
	/// <summary>
	/// Index of the hunger face sprite now shown. OnHungerChange compares against it so the sprite
	/// is only swapped when the band changes.
	/// </summary>
	private int currentHungerIndex;
	public GameObject angermanagmentBar;
	public Image angermanagementX;
	public Text failCauseText;
	public Image scoreBarFill;
	public Image scoreBarBg;
	public Image scoreBarInnerBg;
	public GameObject scoreBarStars;
	public Sprite starOnSprite;
	public Sprite starOffSprite;
	public Text powerUpCounter;
	public GameObject tomButton;
	public Image powerupBar;
	public Button powerUpButton;
	public Image powerUpBarFill;
	public Image powerUpBarIcon;
	public RectTransform discoBar;
	public Sprite powerupIcoInvisibiltySprite;
	public Sprite powerupIcoOdieSprite;
	public Sprite powerupIcoPookieSprite;
	public Sprite powerupIcoTimeFreezeSprite;
	public Sprite powerupIcoLasagnaSprite;
	public Sprite powerupIcoTomSprite;
	public Sprite objectiveIconBasic;
	public Sprite objectiveIconAngerManagement;
	public Sprite objectiveIconBellyRumble;
	public Sprite objectiveIconFirstToFinish;
	public Sprite objectiveIconModeNowhereToRun;
	public Sprite objectiveIconRiot;

	public Button winDebugButton;
	public Button loseDebugButton;
	public Text dropSoftCurrencyText;
	public Image dropSoftCurrencyIcon;
	public GameObject dropSoftCurrency;
	public Text angryCounterText;
	public GameObject feedBar;
	public Button pauseButton;
	/// <summary>
	/// Last patron seen by OnFeedingStarted, used to detect a switch to a different patron.
	/// OnLevelInitialized clears it.
	/// </summary>
	public Patron oldPatron;
	public Animator scoreBarAnimator;
	public Image outroImage;
	#endregion

	#region Fields
	/// <summary>
	/// Invocation list run by Update. Start adds Empty and nothing removes it, so the list is never
	/// empty once Start has run.
	/// </summary>
	private Updater updater;
	private float powerUpTime;
	/// <summary>
	/// Remaining power-up seconds for DrainPowerUpBar, counted down from powerUpTime.
	/// </summary>
	private float currnetPowerUpTime;
	/// <summary>
	/// Value of currnetPowerUpTime at the last width redraw. The bar is only resized once at least
	/// powerUpStepOfRefresh (0.15 s) has drained since then.
	/// </summary>
	private float previusPowerUpTime;
	private float powerUpStepOfRefresh = 0.15f;
	/// <summary>
	/// Width of the full power-up fill, read once in Start. Later widths are fractions of it.
	/// </summary>
	private float powerUpFillFullWidth;
	/// <summary>
	/// Seconds left before the objective message animates out. OnLevelInitialized loads it from
	/// level data, and WaitToStartAnimOutObjectiveMsg counts it down.
	/// </summary>
	private float delayBeforeAnimOutObjectiveMsg;
	/// <summary>
	/// Star objects on the score bar, gathered once in OnLevelInitialized in child order. Index 0
	/// is the first star to light.
	/// </summary>
	private List<GameObject> stars = new List<GameObject>();
	private bool starsOnProgressBarInitialized = false;
	private bool summonTomAlreadyIntroduced = false;
	/// <summary>
	/// Set when the timer is at 5 s or less, or when hunger is in its lowest band; it starts the
	/// red blink.
	/// </summary>
	private bool lastSec;
	/// <summary>
	/// Background image being blinked, cached on the blink's first frame together with its original
	/// colour in blue. Resetting it to null makes the next blink re-read the colour.
	/// </summary>
	private Image blinkingBackGround;
	private Color blue;
	private float fadeTime;
	/// <summary>
	/// Divisor for fadeTime (fadeInSpeed / numberOfBlinks). It grows by one each time
	/// completedBlinks catches up, so later blinks get shorter. Example: 1 / 2 gives 0.5, then 1 /
	/// 3 gives about 0.33.
	/// </summary>
	private float numberOfBlinks = 2f;
	private float fadeInSpeed = 1f;
	/// <summary>
	/// Scaled time spent in the current red-then-original blink cycle. It returns to 0 when a cycle
	/// ends.
	/// </summary>
	private float timePass;
	/// <summary>
	/// True once the timer reaches 0 or hunger reaches 0. The blink routines then stop and restore
	/// the colour.
	/// </summary>
	private bool timeIsZERO;
	private int completedBlinks = 0;
	private int summonTomCount;
	private Image frozenMeterVisual;
	private int hungerIndex;
	/// <summary>
	/// The hunger arrow sweeps between these angles, in degrees, as hunger moves from 0 to
	/// levelTotalTime.
	/// </summary>
	private float minAngle = 0f;
	private float maxAngle = 110f;
	/// <summary>
	/// Upper bound on completedBlinks in HungerBlinkingRed, which caps how far the hunger blink can
	/// speed up.
	/// </summary>
	private int maxGear = 5;
	private float timeBetweenGear;
	/// <summary>
	/// Half-period of the frozen clock blink: the overlay toggles every 0.1 s.
	/// </summary>
	private float blinkTime = 0.1f;
	private float blinkCurrentTime = 0f;
	private bool isFrozenClockBlinking = false;
	#endregion

	#region Injection
	/// <summary>
	/// Signals, models and services are set by injection. Awake already uses itemServices and
	/// setupTutorialInLevel, so injection must be complete before Awake runs.
	/// </summary>
	[Inject]
	public BriefingStarted briefingStarted {
		get;
		set;
	}

	[Inject]
	public ObjectiveSlideInFinished objectiveSlideInFinished {
		get;
		set;
	}

	[Inject]
	public LevelTimerUpdated levelTimerUpdated {
		get;
		set;
	}

	[Inject]
	public ShowEndScreen showEndScreen {
		get;
		set;
	}

	[Inject]
	public ScoreChanged scoreChanged {
		get;
		set;
	}

	[Inject]
	public LevelInitialized levelInitialized {
		get;
		set;
	}

	[Inject]
	public GameplayStarted gameplayStarted {
		get;
		set;
	}

	[Inject]
	public StarEarned starEarned {
		get;
		set;
	}

	[Inject]
	public LevelTogglePause levelTogglePause {
		get;
		set;
	}

	[Inject]
	public ReviveModalStarted reviveModalStarted {
		get;
		set;
	}

	[Inject]
	public ReviveStart reviveStart {
		get;
		set;
	}

	[Inject]
	public ReviveSuccess reviveSuccess {
		get;
		set;
	}

	[Inject]
	public PowerUpStarted powerUpStarted {
		get;
		set;
	}

	[Inject]
	public PowerUpFinished powerUpFinished {
		get;
		set;
	}

	[Inject]
	public PowerUpBlink powerupBlink {
		get;
		set;
	}

	[Inject]
	public PowerUpTimerUpdated powerUpTimerUpdated {
		get;
		set;
	}

	[Inject]
	public TomPowerupPicked tomPowerupPicked {
		get;
		set;
	}

	[Inject]
	public TomRunStarted tomRunStarted {
		get;
		set;
	}

	[Inject]
	public TomDanceEnded tomDanceEnded {
		get;
		set;
	}

	[Inject]
	public EndScreenModalStarted endScreenModalStarted {
		get;
		set;
	}

	[Inject]
	public AngryPatronsNewCount angryPatronsNewCount {
		get;
		set;
	}

	[Inject]
	public PausePanelModalOpen pausePanelModalOpen {
		get;
		set;
	}

	[Inject]
	public PausePanelModalStarted pausePanelModalStarted {
		get;
		set;
	}

	[Inject]
	public LevelEndAnimationsStarted levelEndAnimationsStarted {
		get;
		set;
	}

	[Inject]
	public LevelRestart levelRestart {
		get;
		set;
	}

	[Inject]
	public LevelRetry levelRetry {
		get;
		set;
	}

	[Inject]
	public LevelWon levelWon {
		get;
		set;
	}

	[Inject]
	public LevelFailed levelFailed {
		get;
		set;
	}

	[Inject]
	public FeedingStarted feedingStarted {
		get;
		set;
	}

	[Inject]
	public FeedingEnded feedingEnded {
		get;
		set;
	}

	[Inject]
	public HungerChanged hungerChange {
		get;
		set;
	}

	[Inject]
	public LevelDropSoftCurrency levelDropSoftCurrency {
		get;
		set;
	}

	[Inject]
	public TabTale.InventoryStateModel inventoryStateModel {
		get;
		set;
	}

	[Inject]
	public SetupTutorialInLevel setupTutorialInLevel {
		get;
		set;
	}

	[Inject]
	public TutorialStepStarted tutorialStepStarted {
		get;
		set;
	}

	[Inject]
	public TutorialStepFinished tutorialStepFinished {
		get;
		set;
	}

	[Inject]
	public TabTale.SoundManager soundManager {
		get;
		set;
	}

	[Inject]
	public MapConfigModel mapConfigModel {
		get;
		set;
	}

	[Inject]
	public LevelConfigModel levelConfigModel {
		get;
		set;
	}

	[Inject]
	public TabTale.ModelSyncCompletedSignal modelSyncCompletedSignal {
		get;
		set;
	}

	[Inject]
	public TabTale.IModalityManager modalityManager {
		get;
		set;
	}

	[Inject]
	public ItemServices itemServices {
		get;
		set;
	}

	[Inject]
	public ModalMysteryBoxRewardStarted modalMysteryBoxRewardStarted {
		get;
		set;
	}

	[Inject]
	public TabTale.ObjectPool objectPool {
		get;
		set;
	}

	[Inject]
	public OutroIn outroIn {
		get;
		set;
	}

	[Inject]
	public QuitAppModalOpen quitAppModalOpen {
		get;
		set;
	}

	[Inject]
	public QuitAppModalStarted quitAppModalStarted {
		get;
		set;
	}

	#endregion

	#region Functions
	protected override void Awake ()
	{
		base.Awake ();
		// itemServices is initialised here, before any handler reads item quantities. The tutorial
		// setup listener is also added here, earlier than the listeners added in Start.
		itemServices.Init ();
		setupTutorialInLevel.AddListener (OnSetupTutorialInLevel);
	}

	protected override void Start ()
	{
		base.Start ();

		// Swaps the popup pool from map popups to level popups. Each level popup gets one pooled
		// instance unless the pool already holds it.
		foreach (string popupMapKey in GameDefinitions.modalityPopupsForPoolMap) {
			objectPool.RemoveFromPool (popupMapKey);
		}
		foreach (string popupLevelKey in GameDefinitions.modalityPopupsForPoolLevel) {
			if (!objectPool.IsInPool (popupLevelKey))
				objectPool.AddToPool (popupLevelKey, 1);
		}

		scoreText.text = "0";
		// Event mode hides the whole score bar by deactivating the fill's parent.
		if (Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE) {
			scoreBarFill.transform.parent.gameObject.SetActive (false);

		}

		// Chooses which frozen overlay a time freeze shows: the hunger one in belly rumble and
		// event modes, otherwise the clock one.
		if (Game.game.level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE) {
			frozenMeterVisual = hungerFrozen;
		} else {
			frozenMeterVisual = clockFrozen;
		}
			

		updater += Empty;

		if (Game.game.level.id == "1") {
			pauseButton.gameObject.SetActive (false); //Added here to stop the main levels HUD from interfering with the Tutorial one
		}


		objectiveSlideInFinished.AddListener (OnObjectiveSlideInFinished);
		// Read before any power-up resizes the fill, so this is the full width.
		powerUpFillFullWidth = powerUpBarFill.rectTransform.GetWidth (); 
		briefingStarted.AddListener (OnBriefingStarted);
		levelTimerUpdated.AddListener (OnTimerUpdated);
		levelInitialized.AddListener (OnLevelInitialized);
		gameplayStarted.AddListener (OnGameplayStarted);
		showEndScreen.AddListener (OnShowEndScreen);
		scoreChanged.AddListener (OnScoreChanged);
		starEarned.AddListener (OnStarEarned);
		powerUpStarted.AddListener (OnPowerUpStarted);
		powerUpFinished.AddListener (OnPowerUpFinished);
		tomRunStarted.AddListener (OnTomRunStarted);
		tomDanceEnded.AddListener (OnTomDaceEnd);
		reviveStart.AddListener (OnReviveStart);
		reviveSuccess.AddListener (OnReviveSuccess);
		angryPatronsNewCount.AddListener (OnAngryCounterUpdated);
		powerUpTimerUpdated.AddListener (OnPowerUpTimerUpdated);
		levelEndAnimationsStarted.AddListener (OnLevelEndAnimationsStarted);
		levelRestart.AddListener (OnLevelRestart);
		levelRetry.AddListener (OnLevelRetry);
		levelWon.AddListener (OnLevelWon);
		levelFailed.AddListener (OnLevelFailed);
		feedingStarted.AddListener (OnFeedingStarted);
		feedingEnded.AddListener (OnFeedingEnded);
		hungerChange.AddListener (OnHungerChange);
		levelDropSoftCurrency.AddListener (OnLevelDropSoftCurrency);
		tutorialStepStarted.AddListener (OnTutorialStepStarted);
		tutorialStepFinished.AddListener (OnTutorialStepFinished);
		powerupBlink.AddListener (OnPowerBlink);
		modelSyncCompletedSignal.AddListener ( OnModelSyncCompletedSignal );
		pausePanelModalOpen.AddListener(OnPausePanelModalOpen);
		outroIn.AddListener(OnOutroIn);
		quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
	}
		
	/// <summary>
	/// Removes every listener added in Awake and Start. Any new subscription needs a matching
	/// removal here.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		briefingStarted.RemoveListener (OnBriefingStarted);
		objectiveSlideInFinished.RemoveListener (OnObjectiveSlideInFinished);
		levelTimerUpdated.RemoveListener (OnTimerUpdated);
		levelInitialized.RemoveListener (OnLevelInitialized);
		gameplayStarted.RemoveListener (OnGameplayStarted);
		showEndScreen.RemoveListener (OnShowEndScreen);
		scoreChanged.RemoveListener (OnScoreChanged);
		starEarned.RemoveListener (OnStarEarned);
		powerUpStarted.RemoveListener (OnPowerUpStarted);
		powerUpFinished.RemoveListener (OnPowerUpFinished);
		tomRunStarted.RemoveListener (OnTomRunStarted);
		tomDanceEnded.RemoveListener (OnTomDaceEnd);
		reviveStart.RemoveListener (OnReviveStart);
		reviveSuccess.RemoveListener (OnReviveSuccess);
		angryPatronsNewCount.RemoveListener (OnAngryCounterUpdated);
		powerUpTimerUpdated.RemoveListener (OnPowerUpTimerUpdated);
		levelEndAnimationsStarted.RemoveListener (OnLevelEndAnimationsStarted);
		levelWon.RemoveListener (OnLevelWon);
		levelRestart.RemoveListener (OnLevelRestart);
		levelRetry.RemoveListener (OnLevelRetry);
		levelFailed.RemoveListener (OnLevelFailed);
		feedingStarted.RemoveListener (OnFeedingStarted);
		feedingEnded.RemoveListener (OnFeedingEnded);
		hungerChange.RemoveListener (OnHungerChange);
		levelDropSoftCurrency.RemoveListener (OnLevelDropSoftCurrency);
		setupTutorialInLevel.RemoveListener (OnSetupTutorialInLevel);
		tutorialStepStarted.RemoveListener (OnTutorialStepStarted);
		tutorialStepFinished.RemoveListener (OnTutorialStepFinished);
		powerupBlink.RemoveListener (OnPowerBlink);
		modelSyncCompletedSignal.RemoveListener ( OnModelSyncCompletedSignal );
		pausePanelModalOpen.RemoveListener(OnPausePanelModalOpen);
		outroIn.RemoveListener(OnOutroIn);
		quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
	}

	/// <summary>
	/// No-op entry that keeps updater from ever being empty.
	/// </summary>
	private void Empty ()
	{
	
	}
		
	private void Update ()
	{
		updater ();
	}

	private void RefreshSummonButton ()
	{
		// Reads the SummonTom item quantity and shows it on the power-up counter.
		summonTomCount = itemServices.GetQuantityForItem ("SummonTom");
		powerUpCounter.text = summonTomCount.ToString ();
	}

	private void WaitToStartAnimOutObjectiveMsg ()
	{
		// Counts down by frame time. When it reaches zero or less, the routine unregisters itself,
		// so the out animation and close sound fire once.
		delayBeforeAnimOutObjectiveMsg -= Time.deltaTime;
		
		if (delayBeforeAnimOutObjectiveMsg <= 0) {
			updater -= WaitToStartAnimOutObjectiveMsg;
			objectiveMsgAnimator.SetTrigger ("AnimationOut");
			soundManager.PlaySound (CustomSoundMapping.Map.ObjectiveClose, TabTale.SoundLayer.Main);
		}
	}
		
	private void StartEndScreenAnimationIn (Game.LevelEndCause levelEndCause)
	{
		// The end screen modal is added before the cause is dispatched, so the opened screen can
		// receive the endScreenModalStarted signal.
		modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Level/EndScreen", TabTale.IModalMaskType.Masked), true, false);
		endScreenModalStarted.Dispatch (levelEndCause);
	}

	private void OnOutroIn ()
	{
		outroImage.gameObject.SetActive (true);
	}

	public void OnClickOutro ()
	{
		LevelLoader.LoadMap ();
	}

	/// <summary>
	/// Refreshes the counter, then shows or hides the SummonTom button. Levels whose numeric id is
	/// below 5 always hide it. int.Parse throws if the level id is not a number.
	/// </summary>
	private void EnableDisablePowerupButton (bool status)
	{
		RefreshSummonButton ();
		if (int.Parse (Game.game.level.id) < 5)
			status = false;
		tomButton.SetActive (status);
	}

	private void OnTomRunStarted ()
	{
		discoBar.gameObject.SetActive (true);
		EnableDisablePowerupButton (false);
	}

	private void OnTomDaceEnd ()
	{
		discoBar.gameObject.SetActive (false);
		RefreshSummonButton ();
		EnableDisablePowerupButton ((itemServices.GetQuantityForItem ("SummonTom") > 0));
	}

	/// <summary>
	/// Hides the power-up bar and restores it to full width. Both counters are set to powerUpTime,
	/// so the next drain starts from a full bar.
	/// </summary>
	private void DisableAndResetPowerUpTimer ()
	{
		powerUpBarFill.transform.parent.gameObject.SetActive (false);
		powerUpBarFill.rectTransform.SetWidth (powerUpFillFullWidth);
		currnetPowerUpTime = powerUpTime;
		previusPowerUpTime = currnetPowerUpTime;
	}
		
	private void DrainPowerUpBar ()
	{
		// Counts down by frame time. When the time runs out, the bar is hidden and refilled to
		// full width.
		currnetPowerUpTime = currnetPowerUpTime - Time.deltaTime;
		
		if (currnetPowerUpTime <= 0) {
			DisableAndResetPowerUpTimer ();
		}
		
		// Redraws only after more than 0.15 s has drained. Example: powerUpTime 10 and full width
		// 200; once the current time falls to 9.84, the width becomes 200 × 0.984 = 196.8 and 9.84
		// becomes the new reference.
		if (previusPowerUpTime - currnetPowerUpTime > powerUpStepOfRefresh) {
			float per = (currnetPowerUpTime / powerUpTime);
			
			float w = (powerUpFillFullWidth * per);
			powerUpBarFill.rectTransform.SetWidth (w);
			
			previusPowerUpTime = currnetPowerUpTime;
		}
	}
		
	/// <summary>
	/// Empties the score fill and turns every star off. Each star's image is its first child;
	/// resetting the scale to one undoes the 1.7× enlargement from OnStarEarned.
	/// </summary>
	private void RestartProgresBar ()
	{
		scoreBarFill.rectTransform.SetWidth (0);
		
		for (int i = 0; i < stars.Count; i++) {
			Image star = stars [i].transform.GetChild (0).gameObject.GetComponent<Image> ();
			star.sprite = starOffSprite;
			star.transform.localScale = Vector3.one;
		}
	}

	private void DisappearingDropSoftCurrency ()
	{
		// While the icon's alpha is not negative, each frame moves the popup up 5 units and lowers
		// both alphas by 0.009. From 1 this takes roughly 112 frames, after which the routine
		// removes itself.
		if (dropSoftCurrencyIcon.color.a >= 0) {
			Vector3 vec = dropSoftCurrency.transform.localPosition;
			vec.y += 5;
			
			dropSoftCurrency.transform.localPosition = vec;
			
			Color col = dropSoftCurrencyIcon.color;
			col.a -= 0.009f;
			
			Color colText = dropSoftCurrencyText.color;
			colText.a -= 0.009f;
			
			dropSoftCurrencyIcon.color = col;
			dropSoftCurrencyText.color = colText;
		} else {
			updater -= DisappearingDropSoftCurrency;
		}
	}
		
	public void OnBriefingStarted ()
	{
		// Clears the score bar and stars before the objective message slides in.
		RestartProgresBar ();

		objectiveMsgAnimator.SetTrigger ("AnimationIn");
		soundManager.PlaySound (CustomSoundMapping.Map.ObjectiveAppear, TabTale.SoundLayer.Main);
	}
		
	/// <summary>
	/// Forces a win: three stars and meals and score set to the level maximum. It then switches the
	/// match to Won and dispatches levelWon with true before opening the end screen.
	/// </summary>
	public void OnClickHandlerWin ()
	{
		Game.game.levelData.currentStarIndex = 3;
		Game.game.mealsEaten = Game.game.levelData.maxScore;
		Game.game.score = Game.game.levelData.maxScore;
		Game.game.SwitchMatchStatus (TabTale.MatchStatus.Won);
		levelWon.Dispatch (true);
		StartEndScreenAnimationIn (Game.LevelEndCause.WIN);
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
	}
		
	/// <summary>
	/// Ends the level as QUIT. Here the end screen opens before levelFailed is dispatched, the
	/// reverse of the win handler's order.
	/// </summary>
	public void OnClickHandlerLose ()
	{
		StartEndScreenAnimationIn (Game.LevelEndCause.QUIT);
		levelFailed.Dispatch (Game.LevelEndCause.QUIT);
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
	}
		
	public void OnClickHandlerPause ()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
		OpenPauseDialog ();
	}


	/// <summary>
	/// Spends a SummonTom only when at least one is owned; otherwise the tap does nothing.
	/// </summary>
	public void OnClickHandlerPowerUp ()
	{
		summonTomCount = itemServices.GetQuantityForItem ("SummonTom");
		if (summonTomCount > 0) {
			itemServices.SpendSummonTom ();
			tomPowerupPicked.Dispatch ();
		}
	}

	/// <summary>
	/// Opens the pause panel, announces it, then dispatches levelTogglePause with true.
	/// </summary>
	private void OpenPauseDialog ()
	{
		modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Level/PausePanel", TabTale.IModalMaskType.Masked), true, false);
		pausePanelModalStarted.Dispatch ();
		levelTogglePause.Dispatch (true);
	}
		
	private void TryOpenPauseDialog ()
	{
		// Skipped in the editor, when already paused, and during end animations, the end screen or
		// the revive wait. This stops focus or pause changes from stacking a pause panel over
		// those screens.
		if (!Application.isEditor && !Game.game.isPaused && 
			Game.game.state != Game.State.PLAYING_END_ANIMATIONS && 
		    Game.game.state != Game.State.SHOWING_ENDSCREEN && 
		    Game.game.state != Game.State.WAITING_FOR_REVIVE) {
			OpenPauseDialog ();
		}
	}
		
	/// <summary>
	/// Runs on both gaining and losing focus, since the flag is not checked; the conditions in
	/// TryOpenPauseDialog decide.
	/// </summary>
	private void OnApplicationFocus (bool focusStatus)
	{
		TryOpenPauseDialog ();
	}
		
	private void OnApplicationPause (bool pauseStatus)
	{
		TryOpenPauseDialog ();
	}
		
	private void OnLevelInitialized (LevelData levelData)
	{
		// Resets the per-level HUD: patron tracking, score text, empty fill, power-up duration and
		// bar, the objective message delay and the fail text.
		oldPatron = null;
		scoreText.text = Game.game.mealsEaten.ToString ();
		scoreBarFill.rectTransform.SetWidth (0);
		
		powerUpTime = levelData.powerUpTime;
		DisableAndResetPowerUpTimer ();
		
		delayBeforeAnimOutObjectiveMsg = levelData.delayBeforeAnimOutObjectiveMsg;
		failCauseText.gameObject.SetActive (false);
		
		GameDefinitions.GameModes gameMode = Game.game.levelData.config.gameMode;
		// The objective text is looked up by game mode. The switch below then picks the icon and
		// swaps counters for modes that track something other than score or time.
		objectiveMsgText.text = GameDefinitions.objectives [gameMode];
		
		switch (gameMode) {
		case GameDefinitions.GameModes.BASIC: 
			objectiveMsgIcon.sprite = objectiveIconBasic;
			break;
		case GameDefinitions.GameModes.ANGER_MANAGEMENT: 
			objectiveMsgIcon.sprite = objectiveIconAngerManagement;
			scoreCounter.SetActive (false);
			angermanagmentBar.SetActive (true);
			break;
		case GameDefinitions.GameModes.BELLY_RUMBLE: 
			objectiveMsgIcon.sprite = objectiveIconBellyRumble;
			timerCounter.SetActive (false);
			hungerBar.SetActive (true);
			break;
		case GameDefinitions.GameModes.FIRST_TO_FINISH: 
			objectiveMsgIcon.sprite = objectiveIconFirstToFinish;
			scoreCounterIco.sprite = objectiveIconFirstToFinish;
			break;
		case GameDefinitions.GameModes.NOWHERE_TO_RUN: 
			objectiveMsgIcon.sprite = objectiveIconModeNowhereToRun;
			break;
		case GameDefinitions.GameModes.RIOT: 
			objectiveMsgIcon.sprite = objectiveIconRiot;
			scoreCounter.SetActive (false);
			angryCounter.SetActive (true);
			// Riot mode shows angry patrons out of the level's patron count, starting at 0.
			angryCounterText.text = "0/" + Game.game.level.patrons.Count;
			break;
		case GameDefinitions.GameModes.EVENT_MODE: 
			objectiveMsgIcon.sprite = objectiveIconModeNowhereToRun;
			timerCounter.SetActive (false);
			hungerBar.SetActive (true);
			break;
		}
		
		objectiveMsgIcon.gameObject.SetActive (true);

		// Star offsets are added to each star's current position, so this runs once per instance;
		// repeating it would push the stars further right. Example: inner width 300 and maxScore
		// 150 give 2 px per point, so a star at 50 points moves 100 px.
		if (!starsOnProgressBarInitialized) {
			float scale = scoreBarInnerBg.rectTransform.GetWidth () / levelData.maxScore;
			for (int i = 0; i < scoreBarStars.transform.childCount; ++i) {
				Transform starTransform = scoreBarStars.transform.GetChild (i);
				float x = levelData.pointsUntilNextStar [i] * scale;
				Vector3 starPos = new Vector3 (starTransform.transform.localPosition.x + x, starTransform.transform.localPosition.y, starTransform.transform.localPosition.z);
				starTransform.localPosition = starPos;
				stars.Add (starTransform.gameObject);
			}
			starsOnProgressBarInitialized = true;
		}
	}
		
	private void OnGameplayStarted ()
	{
		// The second call overrides the visibility set by the first. The button ends up shown only
		// if SummonTom has been introduced and the level id is 5 or more.
		EnableDisablePowerupButton ((itemServices.GetQuantityForItem ("SummonTom") > 0));
		EnableDisablePowerupButton (summonTomAlreadyIntroduced);
		pauseButton.interactable = true;
	}
		
	private void OnShowEndScreen (Game.LevelEndCause reasonForLevelEnd)
	{
		feedBar.SetActive (false);
		StartEndScreenAnimationIn (reasonForLevelEnd);
	}
		
	private void OnObjectiveSlideInFinished ()
	{
		// Removing before adding keeps a single copy of the countdown, so a repeated slide-in
		// signal does not make it run twice per frame.
		updater -= WaitToStartAnimOutObjectiveMsg;
		updater += WaitToStartAnimOutObjectiveMsg;
	}
		
	private void OnScoreChanged (int score, int maxScore)
	{
		// Shows and scales by Game.game.mealsEaten, not the score argument. Example: 30 meals out
		// of maxScore 120 on a 400-wide bar gives a fill of 100.
		scoreText.text = Game.game.mealsEaten.ToString ();
		
		float scale = (float)Game.game.mealsEaten / (float)maxScore;
		float w = scale * scoreBarInnerBg.rectTransform.GetWidth ();
		
		scoreBarFill.rectTransform.SetWidth (w);
	}
		
	private void OnStarEarned ()
	{
		int k = 0;

		// Lights the first star that is still off and enlarges it 1.7×. If none is off, k stays 0
		// and the first star sound plays anyway.
		for (int i = 0; i < stars.Count; i++) {
			Image star = stars [i].transform.GetChild (0).gameObject.GetComponent<Image> ();
			if (star.sprite == starOffSprite) {
				star.sprite = starOnSprite;
				
				float scale = 1.7f;
				
				star.transform.localScale = new Vector3 (star.transform.localScale.x * scale, star.transform.localScale.y * scale, star.transform.localScale.z * scale);

				k = i;

				break;
			}
		}

		// Each of the first three stars has its own sound; a star at index 3 or above plays none.
		if (k == 0)
			soundManager.PlaySound (CustomSoundMapping.Map.StarFeedBar1, TabTale.SoundLayer.Main);
		else if (k == 1)
			soundManager.PlaySound (CustomSoundMapping.Map.StarFeedBar2, TabTale.SoundLayer.Main);
		else if (k == 2)
			soundManager.PlaySound (CustomSoundMapping.Map.StarFeedBar3, TabTale.SoundLayer.Main);
	}
		
	private void OnTimerUpdated (int currentTime)
	{
		// Splits seconds into minutes and seconds. Example: 125 becomes 2 and 5, shown as "02:05".
		int minute = currentTime / 60;
		int sec = currentTime - (minute * 60);

		timeIsZERO = currentTime == 0 ? true : false;
		lastSec = currentTime <= 5 ? true : false;

		// fadeTime is only recomputed here and in OnHungerChange, so a growth in numberOfBlinks
		// takes effect at the next update.
		fadeTime = fadeInSpeed / numberOfBlinks;

		// Belly rumble and event modes hide the timer counter, so they neither blink nor update
		// its text.
		if (Game.game.level.gameMode != GameDefinitions.GameModes.BELLY_RUMBLE && Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE) {
			if (lastSec) {
				updater -= TimerCounterBlinkingRed;
				updater += TimerCounterBlinkingRed;

				soundManager.PlaySound (CustomSoundMapping.Map.LevelTimerWarning, TabTale.SoundLayer.Main);
			} else
				updater -= TimerCounterBlinkingRed;

			levelTimer.text = minute.ToString ().PadLeft (2, '0') + ":" + sec.ToString ().PadLeft (2, '0');
		}
	}
		
	private void TimerCounterBlinkingRed ()
	{
		// On the first frame, caches the timer background and its original colour, which all later
		// fades return to.
		if (blinkingBackGround == null) {
			blinkingBackGround = timerCounter.GetComponent<Image> ();
			blue = blinkingBackGround.color;
		}
			
		// Leaving the PLAYING state stops the blink, restores the colour and resets the counters,
		// ready for a later restart.
		if (Game.game.state != Game.State.PLAYING) {
			updater -= TimerCounterBlinkingRed;
			FadeToColor (blue);
			numberOfBlinks = 2f;
			completedBlinks = 0;
			blinkingBackGround = null;
			return;
		}
		// Blink time runs at 1.45× real time. Example: with fadeTime 0.5, red lasts about 0.34
		// real seconds, then the original colour for about as long.
		timePass += Time.deltaTime * 1.45f;

		if (fadeTime > timePass)
			FadeToColor (new Color (1, 0, 0, 1));
		else if (fadeTime * 2 > timePass)
			FadeToColor (blue);
		else {
			timePass = 0;
			completedBlinks += 1;
		}
	
		// After increasing, numberOfBlinks is ahead of completedBlinks again, so this grows it by
		// one each time the count catches up.
		if (completedBlinks == numberOfBlinks) {
			numberOfBlinks += 1;
		}

		if (timeIsZERO) {
			updater -= TimerCounterBlinkingRed;
			FadeToColor (blue);
			numberOfBlinks = 2f;
			completedBlinks = 0;
			blinkingBackGround = null;
		}
	}

	public void FadeToColor (Color col)
	{
		// Does nothing when no background is cached, for example when OnHungerChange restores the
		// colour before any blink has run.
		if (blinkingBackGround) {
			blinkingBackGround.color = col;
		}
	}

	private void OnReviveStart (ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
	{
		// Opens the revive modal and forwards the reason, time and cache-button flag to it. It
		// also hides the feed bar and fail text and locks the power-up button while the player
		// decides.
		modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Level/ReviveScreen", TabTale.IModalMaskType.Masked), true, false);
		reviveModalStarted.Dispatch (reasonForRevive, reviveTime, showCacheButtonRevive);
		
		feedBar.SetActive (false);
		
		failCauseText.gameObject.SetActive (false);
		powerUpButton.interactable = false;
	}
		
	private void OnReviveSuccess (int lvl)
	{
		powerUpButton.interactable = true;
		EnableDisablePowerupButton ((itemServices.GetQuantityForItem ("SummonTom") > 0));
		// As in OnGameplayStarted, this second call decides the final visibility.
		EnableDisablePowerupButton (summonTomAlreadyIntroduced);
	}

	private void OnHungerChange (float hungerValue)
	{
		// Maps hunger to the arrow angle. Example: half of levelTotalTime gives x = 55 and a z
		// rotation of 110 − 55 − 10 = 45; full hunger gives −10 and empty gives 100.
		float scale = hungerValue / Game.game.levelTotalTime;
		float len = maxAngle - minAngle;
		float x = scale * len + minAngle;
		
		hungerArrow.transform.rotation = Quaternion.Euler (0, 0, maxAngle - x - 10);
		
		// Splits hunger into bands roughly a third wide. Below 0.334 gives 0, below 0.668 gives 1,
		// and up to full gives 2, so hungerfaces needs at least three sprites. Because
		// currentHungerIndex starts at 0, the sprite first changes when the band leaves 0.
		hungerIndex = (int)(scale * 100 / 33.4);
		if (hungerIndex != currentHungerIndex) {
			currentHungerIndex = hungerIndex;
			hungerFace.sprite = hungerfaces [currentHungerIndex];
		}
		
		timeIsZERO = (hungerValue <= 0) ? true : false;
		// The red blink runs only while hunger is in its lowest band.
		lastSec = hungerIndex == 0 ? true : false;
		fadeTime = fadeInSpeed / numberOfBlinks;
		
		if (lastSec) {
			updater -= HungerBlinkingRed;
			updater += HungerBlinkingRed;
		} else {
			updater -= HungerBlinkingRed;
			FadeToColor (blue);
		}
	}

	private void HungerBlinkingRed ()
	{
		if (blinkingBackGround == null) {
			blinkingBackGround = hungerBar.GetComponent<Image> ();
			blue = blinkingBackGround.color;
		}
		
		if (Game.game.state != Game.State.PLAYING) {
			updater -= HungerBlinkingRed;
			FadeToColor (blue);
			numberOfBlinks = 2f;
			completedBlinks = 0;
			blinkingBackGround = null;
			return;
		}
		
		// Like TimerCounterBlinkingRed, except a blink is only counted when more than a second has
		// passed since the last counted one and completedBlinks is at most maxGear.
		timeBetweenGear += Time.deltaTime;
		timePass += Time.deltaTime * 1.45f;
		
		if (fadeTime > timePass)
			FadeToColor (new Color (1, 0, 0, 1));
		else if (fadeTime * 2 > timePass)
			FadeToColor (blue);
		else {
			timePass = 0;
			if (timeBetweenGear > 1f && maxGear >= completedBlinks) { 
				timeBetweenGear = 0;
				completedBlinks += 1;     
			}
		}
		
		if (completedBlinks == numberOfBlinks) {
			numberOfBlinks += 1;
		}
		
		if (timeIsZERO) {
			updater -= HungerBlinkingRed;
			FadeToColor (blue);
			numberOfBlinks = 2f;
			completedBlinks = 0;
			blinkingBackGround = null;
		}
	}

	private void OnPowerUpStarted (Powerup pow)
	{
		// DisableAndResetPowerUpTimer sets the current time to the new duration, so the bar starts
		// full.
		powerUpTime = pow.duration;
		currnetPowerUpTime = 0;
		
		DisableAndResetPowerUpTimer ();
		
		powerUpBarFill.transform.parent.gameObject.SetActive (true);
		// Places powerupBar at world position (5000, 5000, 0) each time a power-up starts.
		powerupBar.transform.position = new UnityEngine.Vector3 (5000, 5000, 0);

		switch (pow.powerType) {
		case PowerupConfigData.Type.INVISIBILITY:
			
			powerUpBarIcon.sprite = powerupIcoInvisibiltySprite;
			break;
		case PowerupConfigData.Type.ODIE:
			
			powerUpBarIcon.sprite = powerupIcoOdieSprite;
			break;
		case PowerupConfigData.Type.POOKIE:
			
			powerUpBarIcon.sprite = powerupIcoPookieSprite;
			break;
		case PowerupConfigData.Type.TIMEFREEZE:
			
			powerUpBarIcon.sprite = powerupIcoTimeFreezeSprite;
			// Time freeze also shows the frozen overlay chosen in Start and plays the freeze
			// sound.
			frozenMeterVisual.gameObject.SetActive (true);
			soundManager.PlaySound (CustomSoundMapping.Map.FreezeTime, TabTale.SoundLayer.Main);
			break;
		case PowerupConfigData.Type.LASAGNA:
			
			powerUpBarIcon.sprite = powerupIcoLasagnaSprite;
			break;
		case PowerupConfigData.Type.TOM:
		
			powerUpBarIcon.sprite = powerupIcoTomSprite;
			break;
		default:
			// An unknown power-up type keeps the previous icon and only logs an error.
			UnityEngine.Debug.LogError ("Powerup icon for powerup drain bar (timer) not found, for powerup type: " + pow);
			break;
		}
	}

	public void ShowMysteryScreen ()
	{
		modalityManager.Add (new AppModalHandle ("Prefabs/MysteryBox/MysteryBoxRewardView", TabTale.IModalMaskType.Masked), true, false);
		modalMysteryBoxRewardStarted.Dispatch ();
	}

	private void OnPowerUpFinished (Powerup pow)
	{
		// For time freeze, stops the overlay blink, clears the guard flag so the next freeze can
		// blink again, and hides the overlay.
		DisableAndResetPowerUpTimer ();
		if (pow.powerType == PowerupConfigData.Type.TIMEFREEZE) {
			updater -= BlinkFrozenClock;
			isFrozenClockBlinking = false;
			frozenMeterVisual.gameObject.SetActive (false);
		}
	}
		
	private void OnAngryCounterUpdated (int counter)
	{
		angryCounterText.text = counter.ToString () + "/" + Game.game.level.patrons.Count;
	}

	private void OnPowerUpTimerUpdated (float duration, float currentTime)
	{
		// Example: 3 s left of 6 gives half of the full width.
		float per = currentTime / duration;
		float w = (powerUpFillFullWidth * per);
		powerUpBarFill.rectTransform.SetWidth (w);
	}
		
	private void OnLevelEndAnimationsStarted ()
	{
		feedBar.SetActive (false);
	}

	private void OnLevelRestart ()
	{
	}
		
	private void OnLevelRetry ()
	{
	}
		
	private void OnLevelWon (bool megaWin)
	{
		feedBar.SetActive (false);
		powerUpButton.interactable = false;
	}
		
	private void OnLevelFailed (Game.LevelEndCause cause)
	{
		feedBar.SetActive (false);
		powerUpButton.interactable = false;
		
		// The fail reason text is shown only for these causes. Time-outs show no text in event
		// mode, and an unfulfilled objective shows text only in anger management and
		// first-to-finish modes.
		if (cause == Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT) {
			failCauseText.text = GameLocalization.Get ("commonLevelEndCauseAllPatronsLeft");
			failCauseText.gameObject.SetActive (true);
		} else if (cause == Game.LevelEndCause.FAIL_TIME_OUT && Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE) {
			failCauseText.text = GameLocalization.Get ("commonLevelEndCauseTimeOut");
			failCauseText.gameObject.SetActive (true);
		} else if (cause == Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED) {
			switch (Game.game.level.gameMode) {
			case GameDefinitions.GameModes.ANGER_MANAGEMENT: 
				{
					failCauseText.text = GameLocalization.Get ("commonLevelEndCauseObjectiveUnfulfilled");
					failCauseText.gameObject.SetActive (true);
				}
				break;
			case GameDefinitions.GameModes.FIRST_TO_FINISH: 
				{
					failCauseText.text = GameLocalization.Get ("commonLevelEndCauseObjectiveUnfulfilled");
					failCauseText.gameObject.SetActive (true);
				}
				break;
			default: 
				{
					DevDebug.Log ("no end anim in this mode");
				}
				break;
			}
		}
	}
		
	private void OnFeedingStarted (Patron patron)
	{
		// Colours the feed bar by mood and places it at the patron's emoticon. The x2 mark appears
		// only for double-point patrons.
		FeedBar feedBarComp = feedBar.transform.GetComponent<FeedBar> ();
		
		feedBarComp.SetColorBasedOnMoodAndModifiers (patron.data.mood);
		
		patron.SetEmoticonBasedOnMoodAndModifiers ();
		patron.patronStateHUD.SetActive (true);
		
		feedBar.gameObject.transform.position = patron.emoticonIcon.transform.position;
		
		feedBarComp.x2Image.gameObject.SetActive (patron.config.doublePoints);
		
		// When the patron changes, the bar is deactivated first so the reactivation below runs its
		// components' OnDisable/OnEnable again. A blocking patron leaves it hidden.
		if (oldPatron != patron) {
			oldPatron = patron;
			feedBar.SetActive (false);
		}

		feedBar.SetActive (!patron.isBlocking());
	}

	private void OnFeedingEnded (Patron patron, bool cycleFinished)
	{
		// Blocking patrons are left untouched. In anger management, an angry patron's state
		// display stays visible after feeding; any other patron's is hidden.
		if (!patron.isBlocking()) {
			FeedBar feedBarComp = feedBar.transform.GetComponent<FeedBar> ();
			feedBarComp.SetColorBasedOnMood (patron.data.mood);
			if (Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT || patron.data.mood != PatronConfigData.Mood.ANGRY) {
				patron.patronStateHUD.SetActive (false);
			}
		}
		if (cycleFinished) {
			scoreBarAnimator.SetTrigger ("Pulse");
		}
	}

	private void OnLevelDropSoftCurrency (Patron patron, int drop)
	{
		// Restarts the coin popup at the patron: new amount, full alpha and the remove-then-add
		// pair, so a drop during a running fade restarts it instead of running two copies.
		dropSoftCurrencyText.text = "+" + drop.ToString ();
		
		dropSoftCurrency.transform.position = patron.transform.position;
		
		Color col = dropSoftCurrencyIcon.color;
		col.a = 1;
		
		Color colText = dropSoftCurrencyText.color;
		colText.a = 1;
		
		dropSoftCurrencyIcon.color = col;
		dropSoftCurrencyText.color = colText;
		
		soundManager.PlaySound (CustomSoundMapping.Map.CoinPops, TabTale.SoundLayer.Main);

		updater -= DisappearingDropSoftCurrency;
		updater += DisappearingDropSoftCurrency;
	}
		
	private void OnSetupTutorialInLevel (LevelConfigData levelData)
	{
		// The main tutorial hides the timer and score counters and locks pause; the anger tutorial
		// only locks pause.
		switch (levelData.tutorialType) {
		case TutorialLevel.TutorialLevelType.MAIN:
			timerCounter.gameObject.SetActive (false);
			scoreCounter.gameObject.SetActive (false);
			pauseButton.interactable = false;
			break;
		case TutorialLevel.TutorialLevelType.ANGER:
			pauseButton.interactable = false;
			break;
		}
		
		MapConfigData mcd = mapConfigModel.GetMapConfigById ("Default");
		// The current level's position in the Default map, or −1 if it is not listed.
		int index = mcd.levelNames.IndexOf (levelData.id);
		
		int summonLevel = 0;
		// Finds the position of the first SUMMON_TOM tutorial level. If there is none, summonLevel
		// stays 0 and every listed level counts as introduced.
		foreach (string levName in mcd.levelNames) {
			LevelConfigData lcd = levelConfigModel.GetLevelConfigById (levName);
			if (lcd.tutorialType == TutorialLevel.TutorialLevelType.SUMMON_TOM) {
				summonLevel = mcd.levelNames.IndexOf (levName);
				break;
			}
		}
		
		EnableDisablePowerupButton (false);
		
		summonTomAlreadyIntroduced = (index >= summonLevel);
	}
		
	private void OnTutorialStepStarted (TutorialLevel.TutorialStep step)
	{
		// Tutorial steps lock the pause button. The HEARTS_1 step also hides the SummonTom button
		// for its duration.
		if (null != pauseButton && pauseButton.interactable) {
			pauseButton.interactable = false;
		}
		
		if (step == TutorialLevel.TutorialStep.HEARTS_1) {
			tomButton.SetActive (false);
		}
	}

	private void OnTutorialStepFinished (TutorialLevel.TutorialStep step)
	{
		if (!pauseButton.interactable) {
			pauseButton.interactable = true;
		}

		if (step == TutorialLevel.TutorialStep.HEARTS_1) {
			// This shows the button directly, without the level-id check in
			// EnableDisablePowerupButton.
			tomButton.SetActive (true);
		}
	}

	private void OnPowerBlink (Powerup powerup)
	{
		// The flag lets only the first blink signal of a freeze start the toggle;
		// OnPowerUpFinished clears it.
		if (powerup.powerType == PowerupConfigData.Type.TIMEFREEZE && !isFrozenClockBlinking) {
			isFrozenClockBlinking = true;
			blinkCurrentTime = blinkTime;
			updater -= BlinkFrozenClock;
			updater += BlinkFrozenClock;
		}
	}

	private void BlinkFrozenClock ()
	{
		// Flips the overlay's active state each time the 0.1 s countdown passes zero, then reloads
		// the countdown.
		blinkCurrentTime -= Time.deltaTime;
		if (blinkCurrentTime < 0f) {
			blinkCurrentTime = blinkTime;
			frozenMeterVisual.gameObject.SetActive (!frozenMeterVisual.gameObject.activeSelf);
		}
	}

	private void OnModelSyncCompletedSignal ()
	{
		// Clears the stored level name once model sync completes.
		LevelLoader.levelName = string.Empty;
	}

	private void OnPausePanelModalOpen ()
	{
		OpenPauseDialog ();
	}

	private void OnOpenQuitAppPopup ()
	{
		OpenQuitAppDialog();
	}

	private void OpenQuitAppDialog() {
		// The quit popup opens only when no other modal is present, unlike the pause panel, which
		// opens without this check.
		if(!modalityManager.IsModalPresent)
		{
			modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Map/QuitAppPopup", TabTale.IModalMaskType.Masked), true, false);
			quitAppModalStarted.Dispatch();
		}
		
	}

	#endregion
}
