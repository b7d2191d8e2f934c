/*
 * Drives a timed revive popup shown when a level is lost, offering the player a continue before
 * the loss is final. The reviveModalStarted signal resets the countdown, fills in the screen and
 * plays the in-animation. Each frame Update runs the per-frame updater delegate, which ticks the
 * countdown while it is attached. A timeout or back press ends as a failure, while a free revive
 * or a watched rewarded ad ends as a success. Both outcomes play the out-animation, and when it
 * finishes the modal closes, dispatches reviveSuccess or reviveFailed, and unpauses the level.
 */
using System.Collections.Generic;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Plugins;
using TabTale.Publishing;

public class ModalPopupRevive : BaseModalView, IBackButtonListener
{
  public enum ReasonForRevive {
  	CAUGHT,
		LEVEL_TIME_OUT,
		OBJECTIVE_FAILED,
		UNDEFINED,
  };
	
	[Inject] public ReviveStart reviveStart {get; set;}
	[Inject] public ReviveAnimationInFinished reviveAnimationInFinished {get; set;}
	[Inject] public ReviveAnimationOutFinished reviveAnimationOutFinished {get; set;}
	[Inject] public ReviveSuccess reviveSuccess {get; set;}
	[Inject] public ReviveFailed reviveFailed {get;set;}
	[Inject] public LevelTogglePause levelTogglePause {get;set;}
	[Inject] public ReviveModalStarted reviveModalStarted {get;set;}
	[Inject] public OpenMysteryBoxSignal openMysteryBoxSignal {get;set;}
	[Inject] public RequestRewardedAdsSignal requestRewardedAdsSignal {get;set;}
	[Inject] public RewardedAdResultSignal rewardedAdResultSignal {get;set;}
	[Inject] public IRewardedAds iRewaredAds {get;set;}
	[Inject] public GeneralParameterConfigModel generalParameterConfigModel {get;set;}
	[Inject] public InterstitialChecker interstitialChecker {get;set;}
	[Inject] public SoundManager soundManager { get;set; }
	[Inject] public DeltaDNAEventsService analytics { get;set; }
	[Inject] public ProgressStateModel progressStateModel {get;set;}
	[Inject] public InventoryStateModel inventory {get;set;}
	[Inject] public MapStateModel mapStateModel {get;set;}
	[Inject] public EventSystemService eventSystemService {get;set;}

	public Image reviveFillAlone;
	public Image reviveFillTwoButtons;
	public Text reviveTitle;
	public Text reviveCounter;
	public Button reviveContinueAlone;
	public Button reviveContinue;
	public Button reviveCache;
	public Text freeReviveText;
	public Text reviveContinueAloneText;
	bool hasFreeRevive = false;
	public Text additionalTimeAloneNum;
	public Text additionalTimeTwoButtonsNum;
	public Text additionalTimeAloneSecondPart;
	float reviveTime;
	float currentReviveTime;
	int currentReviveIntTime;
	bool reviveSuccessful;
	int reviveRewardAdditionalTime;
	int additionalTimeRevive = 0;
	private Animator animator;
	private ReasonForRevive reasonForStartRevive;
	private List<EventConfigData> availableEventData;
	private EventConfigData _availableEventData;
	/// <summary>
	/// Per-frame hook called by Update; TickingReviveTimer is attached and detached on it to start
	/// and stop the countdown.
	/// </summary>
	private delegate void Updater();
	private Updater updater;

	private void Empty()
	{
	
	}

	
	
	private void Translate()
	{
		reviveContinueAloneText.text = GameLocalization.Get("reviveContinueButton");
	}

	protected override void  Awake()
	{
		base.Awake();
		Translate();			
		// Subscribed in Awake rather than Start so the popup can receive the start signal as soon
		// as it is created.
		reviveModalStarted.AddListener(OnReviveModalStarted);
	}
	
	protected override  void Start ()
	{
		base.Start();
		// Gives updater a no-op target so Update can invoke it even when no countdown is attached.
		updater += Empty;		
		
		reviveStart.AddListener(OnReviveStart);

		reviveAnimationInFinished.AddListener(OnReviveAnimationInFinished);
		reviveAnimationOutFinished.AddListener(OnReviveAnimationOutFinished);		
		rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
	}


	public void OnDestroy()
	{
		reviveStart.RemoveListener(OnReviveStart);		
		reviveAnimationInFinished.RemoveListener(OnReviveAnimationInFinished);
		reviveAnimationOutFinished.RemoveListener(OnReviveAnimationOutFinished);
		reviveModalStarted.RemoveListener(OnReviveModalStarted);
		
		rewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
	}
	


	public void SubscribeToBackButtonEvent()
	{		
		return;
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
		return;		
	}
	
	public bool HandleBackButtonPress()
	{
  	// Back is treated as declining the revive, and returning true marks the press as handled.
  	ClosePanelAndLoseLife();
		return true;
	}

	private void PrepareReviveScreenForAnimIn(ReasonForRevive reasonForRevive, bool showCacheButtonRevive)
	{
		// UNDEFINED matches no branch, so the title keeps whatever text it last had.
		if (reasonForRevive == ReasonForRevive.LEVEL_TIME_OUT)
		{
			reviveTitle.text = GameLocalization.Get("commonLevelEndCauseTimeOut");   
		}
		else if (reasonForRevive == ReasonForRevive.CAUGHT)
		{					
			reviveTitle.text = GameLocalization.Get("commonLevelEndCauseCaught");
		}
		else if (reasonForRevive == ReasonForRevive.OBJECTIVE_FAILED)
		{		
			reviveTitle.text = GameLocalization.Get("commonLevelEndCauseObjectiveUnfulfilled");
		}

		// With the cache option the two-button layout is shown; otherwise only the single continue
		// button is shown.
		this.reviveContinueAlone.gameObject.SetActive(!showCacheButtonRevive);
		this.reviveContinue.gameObject.SetActive(showCacheButtonRevive);
		this.reviveCache.gameObject.SetActive(showCacheButtonRevive);
		

		string timePlusSign = "+" + additionalTimeRevive.ToString();
		string timeBeforeFormat = string.Empty;
		string timeBeforeFormatForEvents = string.Empty;
		// The label gets trailing spaces, shorter for English than for other languages.
		if (GameLocalization.language == "English")
		{
			timeBeforeFormat = "    ";
			timeBeforeFormatForEvents = "     ";
		}
		else
		{
			timeBeforeFormat = "            ";
			timeBeforeFormatForEvents = "       ";
		}
		
		// In these two modes the label shows the hunger-reset text and the numeric time bonus is
		// hidden.
		if(Game.game.level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			additionalTimeAloneSecondPart.text = GameLocalization.Get("reviveResetHunger")+timeBeforeFormatForEvents;
			additionalTimeAloneNum.gameObject.SetActive(false);
		}
		else
		{
			additionalTimeAloneSecondPart.text = GameLocalization.Get("reviveSeconds")+timeBeforeFormat;
			additionalTimeAloneNum.gameObject.SetActive(true);
		}
		additionalTimeAloneNum.text = timePlusSign;
		additionalTimeTwoButtonsNum.text = timePlusSign;
		
		additionalTimeAloneNum.gameObject.transform.parent.gameObject.SetActive(!showCacheButtonRevive);
		additionalTimeTwoButtonsNum.gameObject.transform.parent.gameObject.SetActive(showCacheButtonRevive);
		// Reset on every opening; a free revive is offered only when the costume named here is in
		// use and none has been spent on this level id.
		hasFreeRevive = false;
		bool freeReviveUsed = mapStateModel.IsFreeReviveUsedInLevel(Game.game.level.id);
		bool kingCostumeInUse = inventory.ItemInUse("CostumeKing");
		if(!freeReviveUsed && kingCostumeInUse)
		{
			hasFreeRevive = true;
			freeReviveText.gameObject.SetActive(true);
		}
		else
		{
			freeReviveText.gameObject.SetActive(false);
		}
	}

	public void OnClickBackground()
	{
	  // Each background tap removes one second, but never takes the remaining time to 1 or below,
	  // so tapping alone cannot trigger the timeout.
	  if (currentReviveTime > 1)
		{
		  currentReviveTime -= 1;
		}
	}

	private void TickingReviveTimer()
	{
		// Unscaled time keeps the countdown independent of Time.timeScale.
		currentReviveTime -= Time.unscaledDeltaTime;

		if (currentReviveTime >= 0)
		{
			// For example, reviveTime 5 with 3.4 left gives a fill of 0.68.
			float timeFillImage = currentReviveTime / reviveTime;
			this.reviveFillAlone.fillAmount = timeFillImage;
			this.reviveFillTwoButtons.fillAmount = timeFillImage;
			int roundedSecondsLeft = Mathf.RoundToInt(currentReviveTime);
			// The counter text only moves downward: starting from (int)reviveTime = 5, it changes
			// to 4 once the remaining time drops below 4.5 and rounds to 4.
			if (roundedSecondsLeft < currentReviveIntTime)
			{
				currentReviveIntTime = roundedSecondsLeft;
				reviveCounter.text = currentReviveIntTime.ToString();
			}
		}
		else
		{
			this.ClosePanelAndLoseLife();
		}
	
	}

	private void ClosePanelAndLoseLife()
	{
		// Zeroing the time and detaching the ticker keep the timeout from firing again; the
		// failure itself is dispatched only when the out-animation finishes.
		currentReviveTime = 0;
		this.reviveFillAlone.fillAmount = 0f;
		this.reviveFillTwoButtons.fillAmount = 0f;
		reviveSuccessful = false;
		animator.SetTrigger("AnimationOut");
		updater -= TickingReviveTimer;
	}

	private void EnablingAllButtonsOnPanel(GameObject panel, bool enable)
	{
		// Only direct children of the panel are checked; buttons nested deeper are not touched.
		foreach (Transform child in panel.transform.GetChildren())
		{
			if (child.gameObject.GetComponent<Button>() != null)
				child.gameObject.GetComponent<Button>().interactable = enable;
		}
	}

	private void Update()
	{
	  updater();
	}	



	public void OnClickHandlerContinue()
	{
		// Unless a free revive is used, the countdown stops only when an ad can actually play.
		// Otherwise it keeps running while the request is made.
		if (iRewaredAds.IsAdReady())
		{
			updater -= TickingReviveTimer;
		}
		if(hasFreeRevive)
		{
			updater -= TickingReviveTimer;
			// The free revive is recorded against this level id, so on this level later openings
			// no longer offer it.
			mapStateModel.UseFreeReviveOnLevel(Game.game.level.id);
			SkipAd ();
		}
		else
		{
			// The configured extra time travels with the request and comes back as reward.value on
			// success.
			GameElementData gameData = new GameElementData(GameElementType.State, "additionalTimeRevive", additionalTimeRevive);
			
			requestRewardedAdsSignal.Dispatch(gameData);
		}
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}

	public void OnClickHandlerCache()
	{
		DevDebug.Log("+++ OnClickHandlerCache for revive screen");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}

	private void OnReviveModalStarted(ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
	{

		// Only the first available event is kept; it is used later to label the ad-watch analytics
		// event in event mode.
		availableEventData = eventSystemService.GetAvailableEvents();
		if(availableEventData.Count > 0)
		{
			_availableEventData = availableEventData[0];
		}

		this.reviveTime = reviveTime;
		currentReviveTime = reviveTime;
		// Truncated starting value; TickingReviveTimer compares the rounded remaining seconds
		// against it.
		currentReviveIntTime = (int) reviveTime;

		this.reviveFillAlone.fillAmount = 1f;
		this.reviveFillTwoButtons.fillAmount = 1f;

		reasonForStartRevive = reasonForRevive;
		reviveSuccessful = false;
		reviveRewardAdditionalTime = 0;

		// Falls back to 0 when the parameter is missing, and a free revive would then report 0
		// extra seconds.
		additionalTimeRevive = generalParameterConfigModel.GetInt("additionalTimeRevive", 0);

		PrepareReviveScreenForAnimIn(reasonForRevive, showCacheButtonRevive);
		if (animator == null)
		{
			// Fetched lazily on the first opening and reused afterwards.
			animator = gameObject.GetComponent<Animator>();
		}
		
		animator.SetTrigger("AnimationIn");
		// Removing before adding keeps the ticker attached once, even if the popup is started
		// again while it is still ticking.
		updater -= TickingReviveTimer;
		updater += TickingReviveTimer;
		
	}

	private void OnReviveStart(ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
	{
	  reasonForStartRevive = reasonForRevive;
	}

	private void OnReviveAnimationInFinished()
	{			
	  this.EnablingAllButtonsOnPanel(gameObject, true);

		// Level pauses once the popup is fully shown and interactive.
		levelTogglePause.Dispatch (true);
	}
	
	private void OnReviveAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView>().Close();

	  // reviveSuccessful is set only by SkipAd or a watched ad; every other ending reports failure
	  // with the recorded reason.
	  if (reviveSuccessful)
		{
		  reviveSuccess.Dispatch(reviveRewardAdditionalTime);
			if(reviveRewardAdditionalTime <= 0)
			{
				Debug.LogError("Warning: Attempt dispatch revive success with additional revive time <= 0 ! You really want this ?");
			}
		}
		else
		{
			reviveFailed.Dispatch(reasonForStartRevive);	
		}
		
		levelTogglePause.Dispatch (false);
	}

	private void SkipAd()
	{
		reviveSuccessful = true;
		// A free revive grants the configured extra time without showing an ad.
		reviveRewardAdditionalTime = additionalTimeRevive;

		animator.SetTrigger("AnimationOut");
	}

	private void OnRewardedAdResultSignal(bool watch, GameElementData reward)
	{
		if(watch)
		{
			reviveSuccessful = true;
			reviveRewardAdditionalTime = reward.value;

			/// log revive modal watches
			string eventWatched = "REVIVE MODAL";
			
			if(Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
			{
				if(availableEventData.Count > 0)
				{
					// Event-mode watches are labelled with the first available event's id and name
					// instead of the generic label.
					eventWatched = _availableEventData.id+"_"+_availableEventData.name;
				}
			}

			analytics.RVWatchedEvent(eventWatched);
			
			animator.SetTrigger("AnimationOut");
		}
		else
		{
			// A declined or unavailable ad restarts ticking from the remaining time, and the
			// re-add is guarded against attaching twice.
			updater -= TickingReviveTimer;
			updater += TickingReviveTimer;
		}
	}


}
