/*
 * Relays the end of popup and map animations to the rest of the game: each public method here
 * dispatches one injected signal and does nothing else, so whatever listens for that signal runs
 * when the method is called. The signal objects arrive through property injection, and a method
 * called before its property is filled throws a NullReferenceException on Dispatch. Most signals
 * carry no payload. The buy-notification out signal forwards the result code and currency type
 * read from a ModalBuyNotificationPopup on the same GameObject. ModalBuyNotificationPopup listens
 * to both buy-notification signals, starting its auto-close countdown on one and closing its modal
 * on the other.
 */
using UnityEngine;
using TabTale;

public class MapUIAnimEvents : GameView
{

	#region Injects
	
	/// <summary>
	/// The injection framework fills each property below, and each method further down dispatches
	/// exactly one of them, so adding a new animation end needs both a property here and a matching
	/// method.
	/// </summary>
	[Inject]
	public PreLevelPopupAnimationInFinished preLevelPopupAnimationInFinished
	{ get; set; }
	
    [Inject]
    public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished
    { get; set; }
	
	[Inject]
	public MessagesPopupAnimationInFinished messagesPopupAnimationInFinished
	{ get; set; }
	
	[Inject]
	public MessagesPopupAnimationOutFinished messagesPopupAnimationOutFinished
	{ get; set; }

    [Inject]
    public ReadMessagePopupAnimationOutFinished readMessagePopupAnimationOutFinished
    { get; set; }
	
    [Inject]
    public SettingsPopupAnimationInFinished settingsPopupAnimationInFinished
    { get; set; }

	[Inject]
	public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished
	{ get; set; }



	[Inject]
	public ShopPopupAnimationInFinished shopPopupAnimationInFinished
	{ get; set; }

	[Inject]
	public ShopPopupAnimationOutFinished shopPopupAnimationOutFinished
	{ get; set; }
	

	[Inject]
	public CharacterSelectionPopupAnimationInFinished characterSelectionPopupAnimationInFinished
	{ get; set; }

	[Inject]
	public CharacterSelectionPopupAnimationOutFinished characterSelectionPopupAnimationOutFinished
	{ get; set; }
	


	[Inject]
	public RateUsAnimationOutFinished rateUsAnimationOutFinished
	{ get; set; }
	
    [Inject]
    public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished
    { get; set; }

    [Inject]
    public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished
    { get; set; }

    [Inject]
    public PromptAnimationOutFinished promptPopupAnimationOutFinished
    { get; set; }

    [Inject]
    public OutOfLivesPopupAnimationOutFinished outOfLivesPopupAnimationOutFinished
    { get; set; }
	
	[Inject]
	public GetMoreLivesPopupAnimationOutFinished getMoreLivesPopupAnimationOutFinished
	{ get; set; }

	[Inject]
	public AskForLivesPopupAnimationOutFinished askForLivesPopupAnimationOutFinished
	{ get; set; }
	
	[Inject]
	public RewardNotificationPopupAnimationOutFinished rewardNotificationPopupAnimationOutFinished
	{ get; set; }
	
	[Inject]
	public EnergyRestoredPopupAnimationOutFinished energyRestoredPopupAnimationOutFinished
	{ get; set; }


	/// <summary>
	/// ModalBuyNotificationPopup listens to this signal and sets its six-second auto-close
	/// countdown when it fires.
	/// </summary>
	[Inject]
	public BuyNotificationPopupAnimationInFinished buyNotificationPopupAnimationInFinished
	{ get; set; }
	

	/// <summary>
	/// Carries two values, the result code and the insufficient currency type;
	/// ModalBuyNotificationPopup's handler for it closes the AppModalView on its GameObject.
	/// </summary>
	[Inject]
	public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished
	{ get; set; }
	

	
	[Inject]
	public EventNotConnectedPopupAnimationOutFinished eventNotConnectedPopupAnimationOutFinished
	{ get; set; }
	
	[Inject]
	public EventNoEventsPopupAnimationOutFinished eventNoEventsPopupAnimationOutFinished
	{ get; set; }
	
	[Inject]
	public EventAvailableEventsPopupAnimationOutFinished eventAvailableEventsPopupAnimationOutFinished
	{ get; set; }
	
	[Inject]
	public EventEnterNamePopupAnimationOutFinished eventEnterNamePopupAnimationOutFinished
	{ get; set; }
	
	[Inject]
	public ModalFacebookPermissionPopupOutFinished modalFacebookPermissionPopupOutFinished
	{ get; set; }

	[Inject]
    public ModalCreditsAnimationOUT modalCreditsAnimationOUT
	{ get; set; }

	[Inject]
	public TutorialMapAnimInFinised tutorialMapAnimInFinised
	{ get; set; }

	[Inject]
	public PromotingPurchesPopupAnimationOutFinished promotingPurchesPopupAnimationOutFinished
	{ get; set; }
	#endregion
	
	
	/// <summary>
	/// A parameterless public method like this is the shape Unity animation events can call by name
	/// on a component of the animated object, so renaming any method below breaks callers bound to
	/// the old name.
	/// </summary>
	public void AnimEventPreLevelAnimationInFinished()
	{
		preLevelPopupAnimationInFinished.Dispatch();
	}

	public void AnimEventPreLevelAnimationOutFinished()
    {
        preLevelPopupAnimationOutFinished.Dispatch();
	}

	public void AnimEventMessagesPopupAnimationInFinished()
	{
		messagesPopupAnimationInFinished.Dispatch();
	}
	
	public void AnimEventMessagesPopupAnimationOutFinished()
	{
		messagesPopupAnimationOutFinished.Dispatch();
	}

	public void AnimEventReadMessagePopupAnimationOutFinished()
	{
        readMessagePopupAnimationOutFinished.Dispatch();
	}

	public void AnimEventSettingsPopupAnimationInFinished()
    {
        settingsPopupAnimationInFinished.Dispatch();
    }
    
	public void AnimEventSettingsPopupAnimationOutFinished()
    {
        settingsPopupAnimationOutFinished.Dispatch();
    }
    
	public void AnimEventShopAnimationInFinished()
	{
		shopPopupAnimationInFinished.Dispatch();
	}
	
	public void AnimEventShopAnimationOutFinished()
	{
		shopPopupAnimationOutFinished.Dispatch();
	}
	
	public void AnimEventCharacterAnimationInFinished()
	{
		characterSelectionPopupAnimationInFinished.Dispatch();
	}

	public void AnimEventCharacterAnimationOutFinished()
	{
        characterSelectionPopupAnimationOutFinished.Dispatch();
	}
	

	
	public void AnimEventRateUsAnimationOutFinished()
	{
		rateUsAnimationOutFinished.Dispatch();
	}
	
    public void AnimEventDailyRewardAnimationOutFinished()
    {
        dailyRewardAnimationOutFinished.Dispatch();
    }

    public void AnimEventUnlockPopupAnimationOutFinished()
    {
        unlockPopupAnimationOutFinished.Dispatch();
    }

    public void AnimEventPromptPopupAnimationOutFinished()
    {
        promptPopupAnimationOutFinished.Dispatch();
    }

    public void AnimEventOutOfLivesAnimationOutFinished()
    {
        outOfLivesPopupAnimationOutFinished.Dispatch();
    }
	
	public void AnimEventGetMoreLivesAnimationOutFinished()
	{
		getMoreLivesPopupAnimationOutFinished.Dispatch();
	}

	public void AnimEventAskForLivesAnimationOutFinished()
	{
		askForLivesPopupAnimationOutFinished.Dispatch();
	}
	
	public void AnimEventRewardNotificationAnimationOutFinished()
	{
		rewardNotificationPopupAnimationOutFinished.Dispatch();
	}
	
	public void AnimEventEnergyRestoredNotificationAnimationOutFinished()
	{
		energyRestoredPopupAnimationOutFinished.Dispatch();
	}
	
	

	public void AnimEventShopNotificationAnimationInFinished()
	{
        ModalBuyNotificationPopup popup = gameObject.GetComponent<ModalBuyNotificationPopup>();

		// When this fires, ModalBuyNotificationPopup sets its countdown to six seconds, and its
		// Update then triggers the out animation once the countdown drops below zero.
		buyNotificationPopupAnimationInFinished.Dispatch();
	}

	public void AnimEventShopNotificationAnimationOutFinished()
	{
        // GetComponent returns null when the GameObject has no ModalBuyNotificationPopup, and the
        // field reads on the next line would then throw, so this method needs that component on
        // the same GameObject.
        ModalBuyNotificationPopup popup = gameObject.GetComponent<ModalBuyNotificationPopup>();

		// The values are whatever OnShopNotificationPopupStarted stored last, or Error and an
		// empty string if that handler never ran, because those are the fields' initial values.
		buyNotificationPopupAnimationOutFinished.Dispatch(popup.resultCode, popup.insufficientCurrencyType);
	}
	
	
	
	public void AnimEventEventNotConnectedAnimationOutFinished()
	{
		eventNotConnectedPopupAnimationOutFinished.Dispatch();
	}
	
	public void AnimEventEventNoEventsAnimationOutFinished()
	{
		eventNoEventsPopupAnimationOutFinished.Dispatch();
	}
	
	public void AnimEventEventAvailableEventsAnimationOutFinished()
	{
		eventAvailableEventsPopupAnimationOutFinished.Dispatch();
	}
	
	public void AnimEventEnterNameAnimationOutFinished()
	{
		eventEnterNamePopupAnimationOutFinished.Dispatch();
	}
	
	/// <summary>
	/// Unlike most methods here, this one and the two below are prefixed Anim rather than
	/// AnimEvent, so anything calling them by name must use these exact spellings.
	/// </summary>
	public void AnimFacebookPermissionPopupOutFinished()
	{
		modalFacebookPermissionPopupOutFinished.Dispatch();
	}

	public void AnimCreditsPanelOutFinished()
    {
		modalCreditsAnimationOUT.Dispatch();
	}

	public void AnimTutorialMapFadeInFinished()
	{
		tutorialMapAnimInFinised.Dispatch();
	}

	public void AnimPromotingPurchesPopupAnimationOut()
	{
		promotingPurchesPopupAnimationOutFinished.Dispatch();
	}
}
