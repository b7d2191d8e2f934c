/*
 * Runs one seated patron in a feeding game. Awake subscribes it to injected level, feeding, revive
 * and power-up signals, and a swappable per-frame updater delegate switches between an empty
 * routine, the gameplay routine and the end-of-level routine. During gameplay, feed time builds up
 * while the patron is FEEDING and not blocking. CompleteFeedingCycle, a public method, awards
 * score and counts meals toward the calm→annoyed→angry mood steps and toward blocking; outside
 * feeding, cooldowns bring the mood back to the configured initial mood. Patrons that can leave
 * blink for a configured announcement time and are then deactivated, and per-type behaviour goes
 * to an IPatronSpecific picked in Initialize. config must be assigned before the level-initialized
 * signal arrives, because Initialize reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Soomla.Store;
using Soomla.Profile;
using TabTale;

public class Patron : GameView
{
	// consts
	static float angryFXDuration = 2;
	/// <summary>
	/// SwitchState is private and is only called with IDLE and FEEDING, so isFeeding is the one
	/// state check that matters here.
	/// </summary>
	public enum State{IDLE, FEEDING, TELEPORTING_OUT, TELEPORTING_IN, SLEEPING};
	State state;
	// variables
	[HideInInspector]
	public Animator animator;
	#region cotghandle
	/// <summary>
	/// Each handler added to these signals in Awake is removed in OnDestroy; a new subscription
	/// needs both lines.
	/// </summary>
	[Inject]
	public GameplayStarted gameplayStarted {get;set;}
	[Inject]
	public FeedingStarted feedingStarted {get;set;}
	[Inject]
	public FeedingUpdate feedingUpdate {get;set;}
	[Inject]
	public FeedingEnded feedingEnded {get;set;}
	[Inject]
	public IncreaseScore increaseScore {get;set;}
	[Inject]
	public LevelInitialized levelInitialized {get;set;}
	[Inject]
	public LevelWon levelWon {get;set;}
	[Inject]
	public LevelFailed levelFailed {get;set;}
	[Inject]
	public LevelEndAnimationsStarted levelEndAnimationsStarted {get;set;}
	[Inject]
	public ReviveStart reviveStart {get;set;}
	[Inject]
	public ReviveSuccess reviveSuccess {get;set;}
	[Inject]
	public ReviveFailed reviveFailed {get;set;}
	[Inject]
	public ShowEndScreen showEndScreen {get;set;}
	[Inject]
	public EndScreenAnimationInFinished endScreenAnimationInFinished {get;set;}
	[Inject]
	public PatronSwitchMood patronSwitchMood {get;set;}
	[Inject]
	public PatronAngered patronAngered {get;set;}
	[Inject]
	public PatronBlockingStarted patronBlockingStarted {get;set;}
	[Inject]
	public PatronBlockingEnded patronBlockingEnded {get;set;}
	[Inject]
	public AlertWatcher alertWatcher {get;set;}
	[Inject]
	public PatronStartedBlinking patronStartedBlinking {get;set;}
	[Inject]
	public PatronLeft patronLeft {get;set;}
	[Inject]
	public PowerUpStarted powerupStarted {get;set;}
	[Inject]
	public PowerUpFinished powerupFinished { get; set; }
	[Inject]
	public GeneralParameterConfigModel generalParameterConfig {get;set;}
	[Inject]
	public IncreaseBonusScore increaseBonusScore {get;set;}
	[Inject]
	public PatronVisuallyAngeredAtTheBeginningLevel patronVisuallyAngeredAtTheBeginningLevel {get;set;}
	[Inject]
	public TeleportationSucceeded teleportationSucceeded {get;set;}
	[Inject]
	public TabTale.SoundManager soundManager {get;set;}
	[Inject]
	public AchievementManager achievementManager {get;set;}
	[Inject]
	public ICrashTools crashTools { get; set; }
	#endregion cotghandle
	/// <summary>
	/// Per-level mutable counters; reset by Initialize, the calm-down methods and revive in
	/// anger-management mode.
	/// </summary>
	[HideInInspector]
	public PatronData data = new PatronData();
	[HideInInspector]
	public PatronConfigData config;
	/// <summary>
	/// Stays null for patron types without a case in Initialize's switch, so every use is
	/// null-checked.
	/// </summary>
	[HideInInspector]
	public IPatronSpecific specific;
	/// <summary>
	/// Its first child must carry the Animator that Start looks up; its y scale is set to 0 to hide
	/// the patron while blinking.
	/// </summary>
	public Transform visual;
	public Transform angryFX;
	public Transform cryingFX;
	public Transform teleportFX;
	public Transform dissapearFX;
	[HideInInspector]
	public Image emoticonIcon;
	[HideInInspector]
	public Image blockerIcon;
	[HideInInspector]
	public GameObject patronStateHUD;
	[HideInInspector]
	public Transform checkMark;
	[HideInInspector]
	public Transform xMark;
	/// <summary>
	/// Shown only during the visible half of a blink in FIRST_TO_FINISH mode.
	/// </summary>
	[HideInInspector]
	public Transform redGlowWhenLeaving;
	[HideInInspector]
	public Animator emoticonPulseAnimator;
	[HideInInspector]
	public Seat seat;
	/// <summary>
	/// Seconds after a won level before the "stand" trigger fires in TurningUpdate.
	/// </summary>
	[HideInInspector]
	public float turnDelay;
	PatronStateUI stateUI;
	/// <summary>
	/// Compared with the current layer-0 state's shortNameHash to tell whether the hand is lowered
	/// or raised.
	/// </summary>
	int sittingState = Animator.StringToHash("Sitting");
	int blockingState = Animator.StringToHash("Blocking");
	/// <summary>
	/// -1 means no turn is pending; TurningUpdate only counts down while the value is 0 or more.
	/// </summary>
	float turnTimer = -1;
	/// <summary>
	/// Grace period in seconds before an angry, feeding patron dispatches its anger alert.
	/// </summary>
	float angryAlertDelay = 0.2f;
	/// <summary>
	/// Counts down toward leaving; it is held at leavingAnnouncementDuration until blinking is
	/// allowed to start.
	/// </summary>
	float leaveTimer;
	float leavingAnnouncementDuration;
	/// <summary>
	/// Fraction of the announcement window one blink takes, 1 / NumBlinksBeforeLeave; with 4 blinks
	/// it is 0.25.
	/// </summary>
	float oneBlinkDurationParam;
	float blinkHiddenToShownTimeRatio;
	static bool blinkingPatronDone = false;
	#region updater
	/// <summary>
	/// Multicast delegate called by Update; Empty keeps it non-null so it can be invoked without a
	/// check.
	/// </summary>
	Updater updater;
	#endregion updater
	LevelData levelData;
	bool startedBlinking;
	float angryAlertTimer = 0;
	float angryFXTimer;
	/// <summary>
	/// Meals left before blocking starts; it stays at 0 while blocking until CalmDownFromBlocking
	/// restores it.
	/// </summary>
	int numFeedsToBlock;
	[HideInInspector]
	public bool blocking;

	// methods
	public void PlayerLeaving()
	{
		// Clears the current meal's progress so the next ProcessFeeding starts from zero.
		data.feedTime = 0;
	}

	protected override void Awake()
	{
		base.Awake();
		// Added before any real routine so Update always has at least one target.
		updater += Empty;
		gameplayStarted.AddListener(OnGameplayStarted);
		feedingStarted.AddListener(OnFeedingStarted);
		feedingEnded.AddListener(OnFeedingEnded);
		levelInitialized.AddListener(OnLevelInitialized);
		levelWon.AddListener(OnLevelWon);
		levelFailed.AddListener(OnLevelFailed);
		levelEndAnimationsStarted.AddListener(OnLevelEndAnimationsStarted);
		reviveStart.AddListener(OnReviveStart);
		reviveSuccess.AddListener(OnReviveSuccess);
		reviveFailed.AddListener(OnReviveFailed);
		showEndScreen.AddListener(OnShowEndScreen);
		endScreenAnimationInFinished.AddListener(OnEndScreenAnimationInFinished);
		powerupFinished.AddListener(OnPowerupFinished);
		powerupStarted.AddListener(OnPowerupStarted);
	}

	protected override void OnDestroy()
	{
		gameplayStarted.RemoveListener(OnGameplayStarted);
		feedingStarted.RemoveListener(OnFeedingStarted);
		feedingEnded.RemoveListener(OnFeedingEnded);
		levelInitialized.RemoveListener(OnLevelInitialized);
		levelWon.RemoveListener(OnLevelWon);
		levelFailed.RemoveListener(OnLevelFailed);
		levelEndAnimationsStarted.RemoveListener(OnLevelEndAnimationsStarted);
		reviveStart.RemoveListener(OnReviveStart);
		reviveSuccess.RemoveListener(OnReviveSuccess);
		reviveFailed.RemoveListener(OnReviveFailed);
		showEndScreen.RemoveListener(OnShowEndScreen);
		endScreenAnimationInFinished.RemoveListener(OnEndScreenAnimationInFinished);
		powerupFinished.RemoveListener(OnPowerupFinished);
		powerupStarted.RemoveListener(OnPowerupStarted);

		// The HUD is parented under a separate scene holder, not under this patron, so it must be
		// destroyed explicitly.
		Destroy(patronStateHUD);
	}

	protected override void Start()
	{
		base.Start();
		animator = visual.GetChild(0).GetComponent<Animator>();

		// The HUD prefab is loaded from Resources and parented under the scene object named
		// "PatronEmoticonStateHolder", so that object must exist.
		Object prefab = Resources.Load("Prefabs/PatronEmoticonState");
		patronStateHUD = Instantiate(prefab) as GameObject;
		patronStateHUD.transform.parent = GameObject.Find("PatronEmoticonStateHolder").transform;
		// Scale is reset after reparenting, and the HUD is placed at the seat, so seat must be set
		// before Start runs.
		patronStateHUD.transform.localScale =new Vector3(1,1,1);
		patronStateHUD.transform.position = seat.transform.position;
		for(int i=0;i<patronStateHUD.transform.childCount;i++)
		{
			GameObject child = patronStateHUD.transform.GetChild(i).gameObject;
			// Children are matched by exact name; if no "Emoticon" child exists, emoticonIcon
			// stays null and the GetComponent call below throws.
			if(child.name=="Emoticon")
			{
				emoticonIcon = child.GetComponent<Image>();
			}
			else if(child.name=="BlockIcon")
			{
				blockerIcon = child.GetComponent<Image>();
			}		
		}
		emoticonPulseAnimator = emoticonIcon.GetComponent<Animator>();
	}

	void Initialize()
	{
		// Depends on emoticonIcon, blockerIcon and the marks being set up beforehand, because the
		// emoticon and blocker icon are refreshed here.
		SwitchState(State.IDLE);
		data.mood = config.initialMood;
		SetEmoticonBasedOnMoodAndModifiers();
		data.blockingCooldown = config.blockingDuration;

		// With 0, the feed count is incremented before the equality check, so it never equals 0
		// and the patron never becomes annoyed.
		if (config.numMealsCalmToAnnoyed == 0) {
			Debug.LogError("INVALID PARAMETER: " + name + " mealsToAnnoy is 0");
			crashTools.AddBreadCrumb("Patron_Initialize_" + name + "_mealsToAnnoy_Is_Zero");
		}
		startedBlinking = false;
		blocking = false;
		SetBlockingEmoticon(false);
		numFeedsToBlock = config.numMealsTilBlock;
		xMark.gameObject.SetActive(false);
		checkMark.gameObject.SetActive(false);
	
		// init leaving.
		if(config.canLeave){
			leavingAnnouncementDuration = generalParameterConfig.GetFloat("LeavingAnnouncementDuration");
			// These checks only log and leave a breadcrumb; initialization carries on with the bad
			// values.
			if(config.leaveTime.min > config.leaveTime.max){
				Debug.LogError("ERROR: Patron " + name + " Leave Time min is greater than max!");
				crashTools.AddBreadCrumb("Patron_Initialize_" + name + "_LeaveTime_Min_Is_Greater_Than_Max");
			}else if(config.leaveTime.min < leavingAnnouncementDuration || config.leaveTime.max < leavingAnnouncementDuration){
				Debug.LogError("ERROR: Patron " + name + " Leave Time min or max cannot be less than leavingAnnouncementDuration in General Parameters!");
				crashTools.AddBreadCrumb("Patron_Initialize_" + name + "_LeaveTime_Min_Or_Max_Less_Then_leavingAnnouncementDuration");
			}

			// The first leave uses a game-wide start time, while later leaves are drawn from the
			// config's min–max range.
			leaveTimer = GetRandomStartLeaveTime();
		
			int blinksBeforeLeave = generalParameterConfig.GetInt("NumBlinksBeforeLeave");
			blinkHiddenToShownTimeRatio = generalParameterConfig.GetFloat("BlinkHiddenToShownTimeRatio");
			oneBlinkDurationParam =  1f/blinksBeforeLeave;
		}

	
		// Types without a case leave specific as it was.
		switch(config.type){
			case PatronConfigData.Type.BABY:
				specific = new PatronSpecificBaby(this);
				break;
			case PatronConfigData.Type.WIZARD:
				specific = new PatronSpecificWizard(this);
				break;
			case PatronConfigData.Type.SLEEPER:
				specific = new PatronSpecificSleeper(this);
				break;
			case PatronConfigData.Type.ALIEN:
				specific = new PatronSpecificAlien(this);
				break;
		}
	}

	public float GetRandomStartLeaveTime()
	{
		// A small random offset of 0.01–0.05 s staggers patrons that share the same start time.
		return Game.game.patronDissapearancesStartTime + Random.Range(0.01f,0.05f);
	}

	public float GetNextRandomLeaveTime()
	{
		return Random.Range(config.leaveTime.min, config.leaveTime.max);
	}

	////////////////////////////////////////////////////////////////////////////
	// EVENT HANDLING

	delegate void Updater();
	void Empty() {}
	void Update()
	{
		updater();
	}

	void GameplayUpdater()
	{
		// Feed progress needs FEEDING state, the specific allowing it and no blocking; the anger
		// alert is checked even while blocking.
		if(isFeeding())
		{
			if(specific==null || specific.CanFeed())
			{
				if(!isBlocking())
				{
					ProcessFeeding();
				}
			
				if(isAngry())
				{
					CheckAngryAlertTimer();
				}
			}
		}
		else
		{
			if(!isBlocking())
			{
				// Annoyed patrons calm down only if they started calm, and angry ones only if they
				// started calm or annoyed, so a patron never drops below its initial mood.
				if(isAnnoyed() && config.initialMood == PatronConfigData.Mood.CALM)
				{
					CalmDownFromAnnoyed();
				}
				else if(isAngry())
				{
					if(config.initialMood == PatronConfigData.Mood.CALM || config.initialMood == PatronConfigData.Mood.ANNOYED)
					{
						CalmDownFromAnger();
					}
				}
			}
		}
		// Hides the angry effect once ShowAngryEffects' countdown runs out; at zero it is
		// deactivated every frame.
		if(angryFXTimer > 0)
		{
			angryFXTimer -= Time.deltaTime;
		}
		else
		{
			angryFXTimer = 0;
			angryFX.gameObject.SetActive(false);
		}
		// The blocking cooldown runs whether or not the patron is being fed.
		if(isBlocking())
		{
			CalmDownFromBlocking();
		}
		if(specific!=null)
		{
			specific.Update();
		}
		if(config.canLeave){
			LeavingUpdate();
		}
	}

	void EndAnimationsUpdater()
	{
		TurningUpdate();
	}

	void ShowAngryEffects()
	{
		angryFX.gameObject.SetActive(true);
		soundManager.PlaySound(CustomSoundMapping.Map.PatronAngerStart);
		angryFXTimer = angryFXDuration;
	}

	void CheckAngryAlertTimer()
	{
		// Fires once, on the frame the timer crosses from above zero to zero or below; with 0.2 s
		// and 0.016 s frames that is the 13th frame. After that it stays negative until something
		// resets it to angryAlertDelay.
		float startTimer = angryAlertTimer;
		if(isFeeding())
		{
			angryAlertTimer -= Time.deltaTime;
		}
		else
		{
			angryAlertTimer = angryAlertDelay;
		}
		if(angryAlertTimer <= 0 && startTimer > 0)
		{
			// No alert if the watcher beam last targeted this patron or the pookie power-up is
			// active; the watcher is not alerted in ANGER_MANAGEMENT.
			if(Game.game.watcherBeam.lastTargetedPatron != this && !Game.game.powerupManager.isPookieActive()) 
			{
				patronAngered.Dispatch(this);
				ShowAngryEffects();
				if(Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT){
					alertWatcher.Dispatch(this);
				}
			}
		}
	}

	void LeavingUpdate()
	{
		if(leaveTimer >= 0)
		{
			leaveTimer -= Time.deltaTime;
			if(!startedBlinking)
			{
				// While waiting to blink, the timer is clamped so blinking always gets the full
				// announcement window; with a 3 s window, 2.9 becomes 3.
				if(leaveTimer < leavingAnnouncementDuration)
				{
					leaveTimer = leavingAnnouncementDuration;
				}
				if(!Game.game.canNextPatronStartBlinking())
				{
					return;
				}
				// Sleepers and wizards return here every frame, so their timer stays clamped and
				// they never leave.
				if(config.type == PatronConfigData.Type.SLEEPER || config.type == PatronConfigData.Type.WIZARD)
				{
					return;
				}
				startedBlinking = true;
				patronStartedBlinking.Dispatch(this);
			}

			if(startedBlinking &&  leaveTimer <= leavingAnnouncementDuration)
			{
				// Example: window 3 s, timer 1.2 gives a passed ratio of 0.6; with 4 blinks that
				// is 2.4, so progress is 0.4.
				float blinkingPhasePassedRatio = (leavingAnnouncementDuration - leaveTimer)/(leavingAnnouncementDuration);//always between 0 and 1
				float blinkingRatio = blinkingPhasePassedRatio/oneBlinkDurationParam;//first always starts from 0. 

				float normalizedBlinkProgress = blinkingRatio - Mathf.Floor(blinkingRatio);
				int blinkCount = Mathf.FloorToInt(blinkingRatio);
				DevDebug.Log("<color=yellow>   shown: " + (normalizedBlinkProgress > blinkHiddenToShownTimeRatio) + "</color>");
				// Each blink is hidden for the first part and shown for the rest; with a ratio of
				// 0.3, progress 0.4 is shown.
				if(normalizedBlinkProgress > blinkHiddenToShownTimeRatio){
					visual.localScale = new Vector3(1,1,1);
				}else {
					visual.localScale = new Vector3(1,0,1);
				}


				bool redGlow = normalizedBlinkProgress > blinkHiddenToShownTimeRatio;
				redGlow = redGlow && Game.game.level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH;
				redGlowWhenLeaving.gameObject.SetActive(redGlow);
			}
		}
		else
		{
			// Reached once leaveTimer falls below zero; without blinking a patron never leaves.
			if(startedBlinking && gameObject.activeSelf)
			{
				PatronLeave();
			}
		}
	}

	void PatronLeave()
	{
		// In FIRST_TO_FINISH the seat link is kept so the patron can come back through
		// PatronReturnsInFirstToFinishMode.
		if(Game.game.level.gameMode != GameDefinitions.GameModes.FIRST_TO_FINISH){
			seat.patron = null;
			seat = null;
		}
		RemoveEffects();
		gameObject.SetActive(false);
		patronStateHUD.SetActive(false);
		patronLeft.Dispatch(this);
	}

	public void PatronReturnsInFirstToFinishMode()
	{
		// Reactivates only the patron; the HUD deactivated in PatronLeave stays inactive here.
		gameObject.SetActive(true);
	}

	void TurningUpdate()
	{
		// One-shot countdown; after firing it is set back to -1 so the trigger is not repeated.
		if(turnTimer >= 0)
		{
			turnTimer -= Time.deltaTime;
			if(turnTimer <= 0)
			{
				animator.SetTrigger("stand");
				turnTimer = -1;
				soundManager.PlaySound(CustomSoundMapping.Map.WizardPoof);
			}
		}
	}

	void ProcessFeeding()
	{
		// Speed is scaled by the hero's speedup factor; example: a 2 s meal with 2.5 s of feed
		// time gives 1.25, reported as 1.
		data.feedTime += Time.deltaTime * Game.game.hero.feedingSpeedupFactor();
		float feedNormalised = data.feedTime / config.mealDuration;
		if(feedNormalised > 1)
		{
			feedNormalised = 1;
		}
		if(specific != null)
		{
			specific.FeedingUpdate();
		}

		// feedTime is not reset here; CompleteFeedingCycle or a new feeding start does that.
		Game.game.hero.Feeding(feedNormalised);
		feedingUpdate.Dispatch(feedNormalised, this);
	}
	
	/// <summary>
	/// Resets progress, then counts the meal toward blocking and mood before awarding score, which
	/// is doubled when doublePoints is set.
	/// </summary>
	public void CompleteFeedingCycle()
	{
		data.feedTime = 0;
		data.succesiveFeedsCount ++;
		DecreaseBlockingCounter();
		ManageMoodsAfterCompletingFeedCycle();
		int score = config.scorePerMeal;
		if(config.doublePoints)
		{
			score = score*2;
		}
		increaseScore.Dispatch(score);
	}
	
	void ManageMoodsAfterCompletingFeedCycle()
	{
		switch(data.mood)
		{
			case PatronConfigData.Mood.CALM:		
			// While pookie is active the meal still counts, but the mood does not change.
			if(Game.game.powerupManager.isPookieActive()){
				break;
			}
			if(data.succesiveFeedsCount == config.numMealsCalmToAnnoyed)
			{
				data.succesiveFeedsCount = 0;
				data.angerCooldown = config.angerCooldown;
				SwitchMood(PatronConfigData.Mood.ANNOYED);
			}
			break;
			
			case PatronConfigData.Mood.ANNOYED:
			if(Game.game.powerupManager.isPookieActive()){
				break;
			}
			if(data.succesiveFeedsCount == config.numMealsAnnoyedToAngry)
			{
				data.succesiveFeedsCount = 0;
				bool playSound = true;
				data.angerCooldown = config.angerCooldown;
				SwitchMood(PatronConfigData.Mood.ANGRY);
				// Primes the alert delay so the first angry feeding frame starts the 0.2 s
				// countdown.
				angryAlertTimer = angryAlertDelay;
			}
			break;
			
			case PatronConfigData.Mood.ANGRY:
			break;
			
		}
	}
	
	public void DecreaseBlockingCounter()
	{
		// Blocking starts only when the counter reaches exactly 0; if numMealsTilBlock is 0, it
		// never starts.
		if(numFeedsToBlock > 0)
		{
			numFeedsToBlock --;
			
			if(numFeedsToBlock == 0)
			{
				AnimatorStateInfo s = animator.GetCurrentAnimatorStateInfo(0);
				blocking = true;
				data.blockingCooldown = config.blockingDuration;
				SetBlockingEmoticon(true);
				soundManager.PlaySound(CustomSoundMapping.Map.PatronBlockDeny);
				patronBlockingStarted.Dispatch(this);
				if(config.type == PatronConfigData.Type.WIZARD){
					achievementManager.IncreaseProgress("You_shall_not_pass", 1);
				}
			}
		}
	}

	/// <summary>
	/// Always refills the cooldown, but sets blocking only when the animator is not already in the
	/// blocking state.
	/// </summary>
	public void RestartBlockingCooldown()
	{
		DevDebug.Log("PISS OFF");
		if(animator.GetCurrentAnimatorStateInfo(0).shortNameHash != blockingState)
		{
			blocking = true;
		}
		data.blockingCooldown = config.blockingDuration;
	}
	
	public void PissOff()
	{
	}
	
	public void AngerPatron()
	{
	}
	
	void CalmDownFromAnnoyed()
	{
		if(Game.game.powerupManager.isPookieActive()){
			return;
		}
		// Runs only while not feeding and not blocking; once the cooldown ends, the mood returns
		// to the initial mood.
		data.angerCooldown -= Time.deltaTime;
		if(data.angerCooldown <= 0)
		{
			data.angerCooldown = 0;
			data.succesiveFeedsCount = 0;
			SwitchMood(config.initialMood);
		}
	}
	
	void CalmDownFromAnger()
	{
		if(Game.game.powerupManager.isPookieActive()){
			return;
		}
		data.angerCooldown -= Time.deltaTime;
		if(data.angerCooldown <= 0)
		{
			data.angerCooldown = 0;
			data.succesiveFeedsCount = 0;
			angryFX.gameObject.SetActive(false);
			SwitchMood(config.initialMood);
		}
	}
	
	/// <summary>
	/// Counts down every gameplay frame while blocking; on expiry it resets cooldowns, meal
	/// counters and mood, then ends blocking.
	/// </summary>
	void CalmDownFromBlocking()
	{
		data.blockingCooldown  -= Time.deltaTime;
		if(data.blockingCooldown <= 0)
		{
			data.blockingCooldown = 0;
			data.angerCooldown = 0;
			data.succesiveFeedsCount = 0;
			numFeedsToBlock = config.numMealsTilBlock;
			blocking = false;
			SwitchMood(config.initialMood);
			if(!isFeeding()){
				// The HUD stays visible for a feeding patron, or for an angry one in
				// ANGER_MANAGEMENT.
				if(Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT || data.mood!= PatronConfigData.Mood.ANGRY){
					patronStateHUD.SetActive(false);
				}
			}
			// hide emoticon and show hand lowered.
			SetBlockingEmoticon(false);
			patronBlockingEnded.Dispatch(this);
		}
	}
	
	void SwitchMood(PatronConfigData.Mood newMood)
	{
		PatronConfigData.Mood oldMood = data.mood;
		data.mood = newMood;
		SetEmoticonBasedOnMoodAndModifiers();
		patronSwitchMood.Dispatch(newMood, this);
	}
	
	/// <summary>
	/// Pookie overrides every mood with the pink emoticon.
	/// </summary>
	public void SetEmoticonBasedOnMoodAndModifiers()
	{
		if(Game.game.powerupManager.isPookieActive())
		{
			emoticonIcon.sprite = Game.game.feedBar.emoticonPink;
			return;
		}
		switch(data.mood)
		{
		case PatronConfigData.Mood.CALM:
			emoticonIcon.sprite = Game.game.feedBar.emoticonGreen;
			break;
			
		case PatronConfigData.Mood.ANNOYED:
			emoticonIcon.sprite = Game.game.feedBar.emoticonOrange;
			break;
			
		case PatronConfigData.Mood.ANGRY:
			emoticonIcon.sprite = Game.game.feedBar.emoticonRed;
			break;
		}
	}
	
	public void SetBlockingEmoticon(bool enable)
	{
		// enable = blocking
		blockerIcon.gameObject.SetActive(enable);
	}

	void SwitchState(State newState)
	{
		state = newState;
	}
	
	public bool isBlocking()
	{
		return blocking;
	}
	
	public bool isFeeding()
	{
		return  (state == State.FEEDING);
	}
	
	public bool isAnnoyed()
	{
		return data.mood == PatronConfigData.Mood.ANNOYED;
	}
	
	public bool isAngry()
	{
		return data.mood == PatronConfigData.Mood.ANGRY;
	}
	
	public void RaiseHand()
	{
		if(!isHandRaised())
		{
			// -1 when the hero is to the left of the patron, otherwise 1; it feeds the animator's
			// "Blend" parameter.
			float heroSide = Game.game.hero.transform.position.x < transform.position.x ? -1 : 1;
			animator.SetFloat("Blend", heroSide);
			animator.SetTrigger("block");
		}
	}
	
	public void LowerHand()
	{
		if(!isHandLowered())
		{
			animator.SetTrigger("unblock");
		}
	}
	
	public bool isHandRaised()
	{
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == blockingState;
	}
	
	public bool isHandLowered()
	{
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == sittingState;
	}

	public bool isLeaving()
	{
		return startedBlinking;
	}

	void RemoveEffects()
	{
		redGlowWhenLeaving.gameObject.SetActive(false);
		angryFX.gameObject.SetActive(false);
	}

	void RemoveMarks()
	{
		checkMark.gameObject.SetActive(false);
		xMark.gameObject.SetActive(false);
	}

	// cought actions:
	public void PreventFromLeaving()
	{
		// The bonus, sound and blink-count decrease apply only if blinking had begun, while the
		// reschedule and visibility reset happen every time.
		if(startedBlinking){
			increaseBonusScore.Dispatch(generalParameterConfig.GetInt("scoreByPreventedLeaving"));
			soundManager.PlaySound(CustomSoundMapping.Map.PatronLeaveStopped);
			Game.game.decreaseBlinkingPatrons();
			redGlowWhenLeaving.gameObject.SetActive(false);
		}
		leaveTimer = GetNextRandomLeaveTime();
		startedBlinking = false;
		visual.localScale = new Vector3(1,1,1);
	}
	
	/// <summary>
	/// Feed time is cleared before Initialize rebuilds mood, blocking, leaving and specific state
	/// from config.
	/// </summary>
	void OnLevelInitialized(LevelData levelData)
	{
		data.feedTime = 0;
		this.levelData = levelData;
		Initialize();
	}

	void OnGameplayStarted()
	{
		// Remove-then-add keeps a single subscription even if the signal is dispatched more than
		// once.
		updater -= GameplayUpdater;
		updater += GameplayUpdater;
		if(specific!=null)
		{
			specific.OnGameplayStarted();
		}
		// Initially angry patrons start gameplay annoyed; the calm-down rules never lower them
		// further.
		if(config.initialMood == PatronConfigData.Mood.ANGRY)
		{
			SwitchMood(PatronConfigData.Mood.ANNOYED);
		}
	}

	void OnFeedingStarted(Patron patron)
	{
		if(patron == this)
		{
			PreventFromLeaving();
			data.feedTime = 0;
			SwitchState(State.FEEDING);
		}
	}

	void OnFeedingEnded(Patron patron, bool feedCycleFinished)
	{
		if(patron != this)
		{
			return;
		}
		// An interrupted meal refreshes the anger cooldown and the alert delay for annoyed or
		// angry patrons.
		if(!feedCycleFinished)
		{
			ResetAngerAndBlockingTimers();
		}
		SwitchState(State.IDLE);
		if(specific!=null)
		{
			specific.EndFeeding(feedCycleFinished);
		}
	}

	void ResetAngerAndBlockingTimers()
	{
		if(data.mood == PatronConfigData.Mood.ANGRY || data.mood == PatronConfigData.Mood.ANNOYED)
		{
			data.angerCooldown = config.angerCooldown;
			angryAlertTimer = angryAlertDelay;
		}
	}

	void OnPowerupStarted (Powerup powerup)
	{
		// Pookie hides the leaving glow and angry effect; when it finishes, the emoticon and the
		// feed bar colour are recomputed from the mood.
		if (powerup.powerType == PowerupConfigData.Type.POOKIE) {
			RemoveEffects ();
		}
	}

	void OnPowerupFinished (Powerup powerup)
	{
		if (powerup.powerType == PowerupConfigData.Type.POOKIE) {
			SetEmoticonBasedOnMoodAndModifiers();
			Game.game.feedBar.SetColorBasedOnMoodAndModifiers(data.mood);
		}
	}

	void OnLevelWon(bool massive )
	{
		// Starts the countdown that EndAnimationsUpdater runs down before the stand animation.
		turnTimer = turnDelay;
		patronStateHUD.gameObject.SetActive(false);
		visual.localScale = new Vector3(1,1,1);
		redGlowWhenLeaving.gameObject.SetActive(false);
		updater -= GameplayUpdater;
		updater -= EndAnimationsUpdater;
		updater += EndAnimationsUpdater;
		if(specific != null)
		{
			specific.OnLevelEnded();
		}
		RemoveEffects();
	}

	void OnLevelFailed(Game.LevelEndCause reasonForLevelEnd)
	{
		updater -= GameplayUpdater;
		updater -= EndAnimationsUpdater;
		updater += EndAnimationsUpdater;
		visual.localScale = new Vector3(1,1,1);
		redGlowWhenLeaving.gameObject.SetActive(false);
		if(specific != null)
		{
			specific.OnLevelEnded();
		}
	}

	void OnLevelEndAnimationsStarted()
	{
		// Only angry patrons in ANGER_MANAGEMENT keep their HUD visible into the end animations.
		if(Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT || data.mood!= PatronConfigData.Mood.ANGRY){
			patronStateHUD.gameObject.SetActive(false);
		}
	}

	void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
	{
	}

	void OnEndScreenAnimationInFinished()
	{
		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT){
			patronStateHUD.gameObject.SetActive(false);
		}
	}

	void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
	{
	}

	void OnReviveSuccess(int additionalTimeRevive)
	{
		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT){
			patronStateHUD.gameObject.SetActive(false);
		}
		if(isFeeding()){
			SwitchState(State.IDLE);
			data.feedTime = 0;
		}
		if(data.mood == PatronConfigData.Mood.ANGRY || data.mood == PatronConfigData.Mood.ANNOYED){
			angryAlertTimer = angryAlertDelay;
		}
		// An anger-management revive restores the initial mood and clears counters;
		// blockingCooldown 0 makes a blocking patron stop blocking on the next gameplay frame.
		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			if(data.mood == PatronConfigData.Mood.ANGRY){
				SwitchState(State.IDLE);
			}
			data.mood = config.initialMood;
			data.angerCooldown = 0;
			data.succesiveFeedsCount = 0;
			data.blockingCooldown = 0;
			if(!blocking){
				patronStateHUD.SetActive(false);
			}
			RemoveMarks();
			angryFX.gameObject.SetActive(false);
		}
		if(blocking){
			SetBlockingEmoticon(true);
			patronStateHUD.SetActive(true);
		}
		// Leaving restarts from the config range, not from the game-wide start time.
		leaveTimer = GetNextRandomLeaveTime();
		startedBlinking = false;
		// Sleepers and babies do not receive the animator "reset" trigger.
		if(config.type != PatronConfigData.Type.SLEEPER && config.type != PatronConfigData.Type.BABY){
			animator.SetTrigger("reset");
		}
		updater -= EndAnimationsUpdater;
		updater -= GameplayUpdater;
		updater += GameplayUpdater;
		if(specific != null)
		{
			specific.OnReviveSuccess();
		}
	}

	void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
	{
		if(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT){
			patronStateHUD.gameObject.SetActive(false);
		}
		RemoveEffects();
		RemoveMarks();
	}

	public void PlaySpecificPatronSound(List<string> soundList, bool isLoop)
	{
		soundManager.PlaySound(soundList, isLoop);
	}

	public void StopSpecificPatronSound(List<string> soundList)
	{
		soundManager.PlaySound(soundList);
		soundManager.StopSound(soundList);
	}

	public void ReportAchievementsData()
	{
		achievementManager.IncreaseProgress("There_there", 1);
	}


}

/// <summary>
/// Mutable per-patron values kept apart from the static config; moods and cooldowns here are
/// overwritten during play.
/// </summary>
public class PatronData
{
	public PatronConfigData.Mood mood;
	public int succesiveFeedsCount;
	public float angerCooldown;
	public float blockingCooldown;
	public float feedTime;
}
