/*
 * Drives one-time tutorial hints on the map screen. ManageTutorialUI takes the current level,
 * shows or hides the event and daily reward buttons, and starts whichever tutorials match that
 * level. Unlocking a powerup group starts the upgrade tutorial instead. Each tutorial shows a
 * localized message in the balloon, pulses an arrow, and records in the map state model that it
 * was shown. allowFadeInPopup blocks new messages from the start of a popup until the
 * intro-finished signal. Closing the popup, whether by button, by shop signals or by a finished
 * step, hides the overlay and stops the arrows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine.UI; 

public class TutorialMapUI : GameView 
{
	public GameObject EnergyObject;
	public GameObject MessageButton;       
	public GameObject SettingsButton;         
	public GameObject EventButton;            
	public GameObject DailyRewardButton;      
	public GameObject MeButton;               
	public GameObject ShopButton;        
	public GameObject RemovePopupButton; 

    public Text baloonText;
    public GameObject tutorialHand;
    public GameObject tutorialArrowShop;
    public GameObject tutorialArrowEvents;
	public GameObject tutorialArrowLifes;
    public Transform headAndBaloon;
	public Animator TutorialMapAnimator;
	public Animator TutorialTomAnimator;

	public TutorialBaloon tutorialBaloon;

	public GameObject tutorialDarkOverlay;

	/// <summary>
	/// True while an upgrade tutorial started by OnNewStuffUnlocked is open; OnClosePopup then
	/// dispatches false and clears it.
	/// </summary>
	private bool tutorialPowerupIsActive;
    /// <summary>
    /// Set for levels below EVENT_LEVEL_HIDE; while it is true, DisplayEventButton does nothing.
    /// </summary>
    private bool eventsAreDisabled;
    private bool isMysteryBoxTutShown;
    private bool isShopUpgradeTutShown;
	private bool isLifesOnMapTutShown;
	private int tutorialLevelIndex;

	/// <summary>
	/// Looked up by GameObject name in SetHeadAndBaloonPosOnHolder, so the names must match the
	/// strings passed there.
	/// </summary>
	public List<Transform> tutorialPostionHolders = new List<Transform>();
	/// <summary>
	/// Every pulsar here is stopped by FadeOutTutorialPointers when a popup closes.
	/// </summary>
	public List<Pulsar> allTutorialosArrows = new List<Pulsar> ();
    
    [Inject]
    public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
    
    [Inject]
    public NewStuffUnlocked newStuffUnlocked { get; set; }
    
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    
    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    
    [Inject]
    public TutorialPowerupActivated tutorialPowerupActivated { get; set; }
    
    [Inject]
    public GeneralParameterConfigModel generalParameters { get; set; }
    
    [Inject]
    public EventSystemService eventSystemService { get; set; }
    
    [Inject]
    public SoundManager soundManager { get; set; }
    
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    
    [Inject]
    public MysteryBoxTutorialBought mysteryBoxTutorialBought { get; set; }
    
    [Inject]
    public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop { get; set; }

	[Inject]
	public TutorialMapAnimInFinised tutorialMapAnimInFinised { get; set; }

	[Inject]
	public FinishTutorialMapStep finishTutorialMapStep { get; set; }


    public static int EVENT_LEVEL_HIDE = 10;
    public static int DAILY_REWARD_LEVEL_HIDE = 3;
    /// <summary>
    /// Also the level number inserted into the message in TutorialMessageUnlockButtons.
    /// </summary>
    public static int UNLOCK_ME_SHOP_BUTTONS = 3;

    /// <summary>
    /// Cleared when a message starts and set again only by OnTutorialMapAnimInFinised, so a message
    /// requested in between is dropped, not queued.
    /// </summary>
    private bool allowFadeInPopup = true;

    #region GameView overrides

    /// <summary>
    /// Each listener added here has a matching removal in OnDestroy.
    /// </summary>
    protected override void Start() 
	{
		base.Start();
		
		tutorialPowerupIsActive = false;
		newStuffUnlocked.AddListener (OnNewStuffUnlocked);
        mysteryBoxTutorialBought.AddListener(OnClosePopup);
        powerupUpgradedFirstTimeInShop.AddListener(OnClosePopup);
        gameObjectReferencesValid.AddListener(OnGameObjectReferencesValid);
		tutorialMapAnimInFinised.AddListener(OnTutorialMapAnimInFinised);
		finishTutorialMapStep.AddListener(OnFinishTutorialMapStep);
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy ();

		newStuffUnlocked.RemoveListener (OnNewStuffUnlocked);
		mysteryBoxTutorialBought.RemoveListener(OnClosePopup);
        powerupUpgradedFirstTimeInShop.RemoveListener(OnClosePopup);
		gameObjectReferencesValid.RemoveListener(OnGameObjectReferencesValid);
		tutorialMapAnimInFinised.RemoveListener(OnTutorialMapAnimInFinised);
		finishTutorialMapStep.RemoveListener(OnFinishTutorialMapStep);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Level thresholds: events appear from EVENT_LEVEL_HIDE, the daily reward from
    /// DAILY_REWARD_LEVEL_HIDE, shop tutorial at UNLOCK_ME_SHOP_BUTTONS, upgrade tutorial at 7,
    /// lives tutorial one level before energy is enabled.
    /// </summary>
    public void ManageTutorialUI(int levelIndex)
    {
		tutorialLevelIndex = levelIndex;
        // Reset first so that a true value left from an earlier, lower level does not block
        // DisplayEventButton below.
        eventsAreDisabled = false;
        
        if (levelIndex < EVENT_LEVEL_HIDE)
        {
            // Called before eventsAreDisabled is set, so the event button is still hidden and the
            // daily reward button moves to its corner position.
            DisplayEventButton(false);
            eventsAreDisabled = true;
        }
        else
        {
            DisplayEventButton(true);

            // Event tutorial
            if (levelIndex == EVENT_LEVEL_HIDE && eventSystemService.HaveAvailableEvents() && !mapStateModel.IsTutorialFirstEventShown())
            {
                string messageText = GameLocalization.Get("tutorialMapUnlockedEvents");
                
                ShowTutorialMessage(messageText);

                analytics.TutorialStepStartEvent("MAP_EVENTS");

                tutorialArrowEvents.GetComponent<Pulsar>().StartPulse(false);
                mapStateModel.SetTutorialFirstEventShown();
            } 
        }

		if (UnityEngine.Debug.isDebugBuild)
		{
			DisplayEventButton(true);
		}

        // This only hides the button; at or above the threshold, the button keeps whatever active
        // state it already has.
        if (levelIndex < DAILY_REWARD_LEVEL_HIDE)
        {
            DailyRewardButton.SetActive(false);
        }

        // Shop tutorial
        isMysteryBoxTutShown = mapStateModel.IsMysteryBoxTutorialShown();

        // Shown only at exactly UNLOCK_ME_SHOP_BUTTONS. SetAsLastSibling makes the shop button
        // render after its siblings, so it draws on top of them.
        if (levelIndex == UNLOCK_ME_SHOP_BUTTONS && !isMysteryBoxTutShown)
        {
            ShopButton.gameObject.transform.SetAsLastSibling();
            
			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
            
            ShowTutorialMessage(GameLocalization.Get("tutorialMapShopOpen"));
            
            mapStateModel.SetMysteryBoxTutorial();

            analytics.TutorialStepStartEvent("MAP_SHOP_IS_OPEN");

            Pulsar pulsar = tutorialArrowShop.transform.GetComponent<Pulsar>();
            
            if (pulsar != null)
            {
                pulsar.StartPulse(false);
            }
        }

        isShopUpgradeTutShown = mapStateModel.IsTutorialFirstPowerupUpgradeShown();

        // Shares its flag with OnNewStuffUnlocked, so whichever of the two runs first shows the
        // upgrade tutorial and the other skips it.
        if (levelIndex == 7 && !isShopUpgradeTutShown)
        {
            ShopButton.gameObject.transform.SetAsLastSibling();

			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");

            ShowTutorialMessage(GameLocalization.Get("tutorialMapUpgrade"));
            
            mapStateModel.SetTutorialFirstPowerupUpgradeShown();
            
            ModalPopupShop.showUpgradeTut = true;

			Pulsar pulsar = tutorialArrowShop.transform.GetComponent<Pulsar>();

			if (pulsar != null)
			{
				pulsar.StartPulse(false);
			}
        }

		isLifesOnMapTutShown = mapStateModel.IsLifesOnMapTutorialShown();

		// Targets the level before energy unlocks. If the parameter is missing, the default 0
		// gives a target level of -1.
		if (!isLifesOnMapTutShown && levelIndex == (generalParameters.GetInt("EnergyEnabledAfterLevel", 0) - 1))
		{
			StartCoroutine(ShowLivesOnMapTutorial());
		}
    }

	/// <summary>
	/// If another message is still within its intro animation after the 1.5 seconds,
	/// ShowTutorialMessage drops this one, but the lives flag below is still set.
	/// </summary>
	private IEnumerator ShowLivesOnMapTutorial()
	{
		yield return new WaitForSeconds(1.5f);

		EnergyObject.gameObject.transform.SetAsLastSibling();

		SetHeadAndBaloonPosOnHolder("LivesOnMapTutorialPosHolder");

		ShowTutorialMessage(GameLocalization.Get("tutorialMapLives"));
		
		Pulsar pulsar = tutorialArrowLifes.transform.GetComponent<Pulsar>();
		
		if (pulsar != null)
		{
			pulsar.StartPulse(false);
		}
		
		mapStateModel.SetLifesOnMapTutorial();
	}

	/// <summary>
	/// The first holder with a matching name wins; if no name matches, the position is left
	/// unchanged.
	/// </summary>
	private void SetHeadAndBaloonPosOnHolder(string holderName)
	{
		for (int i = 0; i < tutorialPostionHolders.Count; i++) 
		{
			if (tutorialPostionHolders[i].gameObject.name == holderName)
			{
				headAndBaloon.position = tutorialPostionHolders[i].position;
				break;
			}
		}
	}

    /// <summary>
    /// Moves the daily reward button: lower when the event button is visible, and to (-24, -24)
    /// near its anchor when it is hidden.
    /// </summary>
    public void DisplayEventButton(bool display)
    {
        if (!eventsAreDisabled)
        {
            EventButton.SetActive(display);
            
            RectTransform rectTransform = DailyRewardButton.GetComponent<RectTransform>();
            
            float x;
            float y;

            if (display)
            {
                x = -4f;
                y = -262.7f;
            }
            else
            {
                x = -24f;
                y = -24f;
            }

            rectTransform.anchoredPosition = new Vector2(x, y);
        }
    }

    // Tip to open all items
    public void TutorialMessageUnlockButtons()
    {
        string messageText = GameLocalization.Get("tutorialMapCompleteLevelXToUnlock");
        // The localized text's {0} placeholder receives UNLOCK_ME_SHOP_BUTTONS, which is 3 here.
        messageText = string.Format(messageText, UNLOCK_ME_SHOP_BUTTONS);

        ShowTutorialMessage(messageText);

        analytics.TutorialStepStartEvent("MAP_UNLOCK_ME_SHOP_BUTTONS");
    }
    
    #endregion

    #region Private methods

    public void OnClickHandlerRemovePopup()
    {
        // Plays the close sound, then takes the same close path as the signal handlers.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main, false);   

        OnClosePopup();
    }

    /// <summary>
    /// Shared close path for the remove button, the two shop signals and OnFinishTutorialMapStep.
    /// </summary>
    private void OnClosePopup()
    {        
        RemovePopupButton.SetActive(false);
        
        if (tutorialPowerupIsActive)
        {
            // Dispatched only when OnNewStuffUnlocked started the powerup tutorial, so other
            // closes send no signal.
            tutorialPowerupActivated.Dispatch(false);
            tutorialPowerupIsActive = false;
        }

		// Does not re-enable allowFadeInPopup; only the intro-finished signal does that.
		TutorialMapAnimator.SetTrigger ("TriggerTutorialMapPopupOut");
		tutorialDarkOverlay.SetActive (false);
		FadeOutTutorialPointers ();
    }

	private void FadeOutTutorialPointers()
	{
		foreach (Pulsar pulsar in allTutorialosArrows) 
		{
			// The shop arrow is killed rather than stopped, whatever its state; the other arrows
			// are stopped only while active.
			if(pulsar == tutorialArrowShop.GetComponent<Pulsar>())
			{
				pulsar.KillPulse();
			}
			else if(pulsar.active)
			{
                                pulsar.StopPulse();
			}
		}
	}
    
    private void OnNewStuffUnlocked(string giftGroupId)
    {
        if (!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
        {
            ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetGroup(giftGroupId);
            // Groups of any other category leave the flag unset, so a later powerup unlock can
            // still trigger the tutorial.
            if (itemGroupConfigData.category == "Powerup")
            {
                ModalPopupShop.showUpgradeTut = true;
                tutorialPowerupActivated.Dispatch(true);
                tutorialPowerupIsActive = true;
                ShopButton.gameObject.transform.SetAsLastSibling();
                ShowTutorialMessage(GameLocalization.Get("tutorialMapUpgrade"));
                mapStateModel.SetTutorialFirstPowerupUpgradeShown();
                analytics.TutorialStepStartEvent("MAP_UPGRADE_POWERUP");
                tutorialArrowShop.GetComponent<Pulsar>().StartPulse(false);
            }
        }
    }
    #endregion

    #region Message functions

    private void ShowTutorialMessage(string message)
    {
        // While a popup's intro is running, the request is ignored. The remove button is shown but
        // stays unclickable until OnTutorialMapAnimInFinised.
        if(allowFadeInPopup)
        {
            allowFadeInPopup = false;
            RemovePopupButton.GetComponent<Button>().interactable = false;
            RemovePopupButton.SetActive(true);
            
            baloonText.text = message;
            // The text is assigned first, because CalculateAndSetHeight measures the length of
            // baloonText's text.
            tutorialBaloon.CalculateAndSetHeight();
			tutorialDarkOverlay.SetActive (true);

			TutorialMapAnimator.SetTrigger("TriggerTutorialMapPopupIn");
			TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
        }
    }

	private void OnGameObjectReferencesValid()
	{

	}

	private void ResetAllAnimationTriggers()
	{
		TutorialMapAnimator.ResetTrigger ("TriggerTutorialMapPopupIn");
		TutorialMapAnimator.ResetTrigger ("TriggerTutorialMapPopupOut");
		TutorialTomAnimator.ResetTrigger("TriggerTutorialTomTalking");
	}

	private void OnTutorialMapAnimInFinised()
	{
		// Ends the block started in ShowTutorialMessage: new messages are allowed again, and the
		// popup can now be dismissed.
		allowFadeInPopup = true;
		RemovePopupButton.GetComponent<Button>().interactable = true;
	}

	private void OnFinishTutorialMapStep()
	{
		// The overlay is active only while a popup is open, so a step that finishes with no popup
		// open triggers no out animation.
		if (tutorialDarkOverlay.activeSelf) 
		{
			OnClosePopup();
		}
	}

    #endregion
}
