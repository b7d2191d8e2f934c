/*
 * Shows the reward for a newly unlocked item group as a gift box that the player taps open. The
 * started signal stores the group, station and pre-level flag and plays the in-animations. The
 * first accepted tap opens the box, and the box's open-finished signal fills in title, description
 * and image. A later tap plays the popup's out-animation, whose finished signal records the
 * unlock, grants the item, may open the pre-level popup and closes the modal. Tap timing uses
 * unscaled time, so Time.timeScale does not affect it.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections;

public class ModalUnlockPopup : BaseModalView, IBackButtonListener
{
    public Text topTitle;  
    public Text descTitle;
    public Text description;
    public GameObject giftBox;
	public Text bigTapText;
	public Text tapToContinue;
	public GameObject imageHolder;
    public ParticleSystem fxOnRewardShow;
    public Animator animatGiftHolder;
    
    /// <summary>
    /// Station passed with the current opening; when present it is marked seen, has its gift box
    /// hidden and feeds the pre-level popup.
    /// </summary>
    private LevelStation levelStation;

    [HideInInspector]
    public bool openPreLevel;
    private Animator animator;
    private Animator animatorBox;
    private string groupID = string.Empty;
    private ItemGroupConfigData groupDataForUnlock;
    private ItemConfigData dataItemForUnlock;
	
	/// <summary>
	/// The first accepted tap opens the gift and later ones may close the popup; reset on each
	/// opening and after closing.
	/// </summary>
	private int tapCounter;
	private bool tutorialPowerupIsActive;

    /// <summary>
    /// Unscaled times of opening and of the first tap, used to gate later taps.
    /// </summary>
    private float timestampOnPopup;
    private float timestampRewardOpen;
	private string newStuffTranslated = string.Empty;

	[Inject]
    public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }
	[Inject]
	public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }
	[Inject]
	public OpenPreLevelPopup openPreLevelPopup { get; set; }    
    [Inject]
	public TutorialPowerupActivated tutorialPowerupActivated { get; set; }
	[Inject]
	public MapStateModel mapStateModel  { get; set; }	
    [Inject]
	public ItemConfigModel itemConfigModel { get; set; }
	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }
	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public NewStuffUnlocked newStuffUnlocked { get; set; }
    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public UnlocGiftBoxAnimOpenFinished unlocGiftBoxAnimOpenFinished { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
	[Inject]
	public PlaySoundInAnimation playSoundInAnimation { get; set; }


	private void Translate ()
	{
		// Cached so the default title can be restored after a category-specific title was shown.
		newStuffTranslated = GameLocalization.Get( "unlockPopupNewStuff" );	

		bigTapText.text = GameLocalization.Get( "commonBigTap" );
		tapToContinue.text = GameLocalization.Get( "commonTapToContinue" );
		topTitle.text = newStuffTranslated;
	}

    protected override void Awake()
    {
        base.Awake();

		Translate();

		// Only the started listener is added in Awake; the other four come in Start, and OnDestroy
		// removes all five and stops the shake loop.
		unlockPopupModalStarted.AddListener( OnUnlockPopupModalStarted);
    }

	protected override void Start()
	{
		base.Start();

		unlockPopupAnimationOutFinished.AddListener( OnUnlockPopupAnimationOutFinished );
		tutorialPowerupActivated.AddListener( OnTutorialPowerupChange );
        unlocGiftBoxAnimOpenFinished.AddListener(OnUnlocGiftBoxAnimOpenFinished);
		playSoundInAnimation.AddListener( PlayFX );
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
		unlockPopupModalStarted.RemoveListener( OnUnlockPopupModalStarted);
		unlockPopupAnimationOutFinished.RemoveListener( OnUnlockPopupAnimationOutFinished );
		tutorialPowerupActivated.RemoveListener( OnTutorialPowerupChange );
        unlocGiftBoxAnimOpenFinished.RemoveListener(OnUnlocGiftBoxAnimOpenFinished);
		playSoundInAnimation.RemoveListener( PlayFX );
        soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop);
    }

	private void EnableUnlockElements (bool enable)
	{
		this.descTitle.gameObject.SetActive( enable );
		this.description.gameObject.SetActive( enable );
	}

	#region BackButton
	
	public void SubscribeToBackButtonEvent()
	{
		
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
		
	}
	
	public bool HandleBackButtonPress()
	{
		// Back behaves exactly like a tap, including its time gates.
		OnTapHandler();
		return true;

	}

	#endregion BackButton
	
	//TAP
	public void OnTapHandler ()
	{
        // Taps within 0.6 seconds of opening are ignored and not counted. Opened at 10.0: a tap at
        // 10.5 does nothing; 10.7 opens the gift; 11.5 is counted but does nothing; 12.4, past
        // 10.7 plus 1.6, closes the popup.
        if (Time.unscaledTime > timestampOnPopup + .6f) { 
			tapCounter++;

			if (tapCounter == 1) {
                timestampRewardOpen = Time.unscaledTime;
                soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop);
                soundManager.PlaySound(CustomSoundMapping.Map.GiftOpen);
                // The box's out-animation leads to the open-finished signal, which reveals the
                // reward.
                animatorBox.SetTrigger ("AnimationOut");
				bigTapText.transform.parent.gameObject.SetActive(false);
			} else {
				if (Time.unscaledTime > timestampRewardOpen+1.6f)
				{
					animator.SetTrigger ("AnimationOut");

					if (levelStation != null)
					{
						levelStation.unlockGiftBox.SetActive(false);
					}
				}
			}
		}
	}

	private void RevealUnlockedStuff ()
	{
        EnableUnlockElements (true);
		groupDataForUnlock = itemGroupConfigModel.GetConfig (groupID);
		imageHolder.transform.localScale = Vector3.zero;
        // The item shown here is the same one granted when the popup closes.
        dataItemForUnlock = itemServices.GetItemForRefreshOrUnlock (groupDataForUnlock);

		// Known categories get localized titles and others are built from the raw name, then all
		// are upper-cased: category 'Hat' shows 'NEW HAT!'.
		switch (groupDataForUnlock.category) {
		case "Powerup":
			topTitle.text = GameLocalization.Get( "unlockPopupNewPowerup" );
			break;
		case "Single Use":
			topTitle.text = GameLocalization.Get( "unlockPopupNewSingleUse" );
			break;
		default:
			topTitle.text = "NEW " + groupDataForUnlock.category + "!";
			break;
		}
		topTitle.text = (topTitle.text).ToUpper ();

		descTitle.text = GameLocalization.Get ( itemServices.GetPropertyFromItemDataById (dataItemForUnlock, "title"));

		itemServices.SetImageOnItemHolder (imageHolder, itemServices.GetAssetFromItemGroupDataById(groupDataForUnlock, "unlockImage"));

		description.text = GameLocalization.Get ( itemServices.GetPropertyFromItemGroupDataById(groupDataForUnlock, "unlockDescription"));

        fxOnRewardShow.Play();
		fxOnRewardShow.startLifetime = fxOnRewardShow.startLifetime;
        animatGiftHolder.gameObject.SetActive (true);
        animatGiftHolder.SetTrigger ("AnimationIn");
        // The tap-to-continue hint appears two seconds after the reveal.
        StartCoroutine (ShowTextTapToCon ());
	}

    private IEnumerator ShowTextTapToCon()
    {
        yield return new WaitForSeconds (2f);
        tapToContinue.gameObject.SetActive (true);
    }

	/// <summary>
	/// levelStation is the one passed with this opening; null means no station.
	/// </summary>
	private void OnUnlockPopupModalStarted (bool openPreLevel, string groupID, LevelStation levelStation)
	{
		// Animators are fetched once and reused across openings.
		if (animator == null)
			animator = base.gameObject.GetComponent<Animator> ();
        if (animatorBox == null)
            animatorBox = giftBox.gameObject.GetComponent<Animator>();
        animatorBox.SetTrigger ("AnimationIn");

        tapToContinue.gameObject.SetActive (false);
		bigTapText.transform.parent.gameObject.SetActive (true);
        itemServices.Init();
        this.openPreLevel = openPreLevel;

		this.levelStation = levelStation;
        
        this.groupID = groupID;

        timestampOnPopup = Time.unscaledTime;
        // Set to -1 so no earlier open time carries over; the first tap sets it again.
        timestampRewardOpen = -1f;

		tapCounter = 0;

		animator.SetTrigger ("AnimationIn");
	}

	private void OnUnlockPopupAnimationOutFinished ()
	{
		tapCounter = 0;
		
		this.EnableUnlockElements (false);
		topTitle.text = newStuffTranslated;

		if ( levelStation != null )
			levelStation.unlockSeen = true;

        // Returns the reward image to its map holder before the modal closes.
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint (imageHolder);
        mapStateModel.AddToUnlocked (groupID);
        newStuffUnlocked.Dispatch(groupID);
	
        // Non-upgradeable items are granted one unit, except 'SummonTom', which adds tokens
        // instead; upgradeable ones are not granted here.
        if (!itemServices.isUpgradebale (groupDataForUnlock))
        {
            if("SummonTom" == dataItemForUnlock.id)
            {
                itemServices.AddTomTokensForTutorial();
            }
            else
            {
                inventoryStateModel.IncreaseQuantity(dataItemForUnlock.id, 1);
            }
        }
        else {
            if(groupDataForUnlock == null || dataItemForUnlock == null)
                Debug.LogError("Trying to UpgradeToNextLevel with null values for groupDataForUnlock or dataItemForUnlock !");
        }
        // Dispatch prelevel 
        if(openPreLevel)
        {
            // If a tutorial is active, don't open the prelevel popup
            if (!tutorialPowerupIsActive && levelStation != null)
            {
                // Reached only when the pre-level flag is set, no powerup tutorial is active and a
                // station exists.
                openPreLevelPopup.Dispatch(levelStation);
            }
            else
            {
                DevDebug.LogErrorDralara("Logic error! Trying open PreLevelPopup with levelStation = null (levelStation: " + levelStation + ")");
            }
        }

        // Triggers are cleared so a leftover one doesn't play on the next opening.
        animatorBox.ResetTrigger("AnimationIn");
        animatorBox.ResetTrigger("AnimationOut");
        animatGiftHolder.gameObject.SetActive (false);
        animatGiftHolder.ResetTrigger("AnimationIn");
        this.gameObject.GetComponent<AppModalView>().Close();
	}

	private void OnTutorialPowerupChange (bool activated)
	{
		tutorialPowerupIsActive = activated;
	}

    private void OnUnlocGiftBoxAnimOpenFinished()
    {
        RevealUnlockedStuff();
    }

	private void PlayFX ()
	{
        // Starts the shake loop on the animation sound signal; the first tap or destruction stops
        // it.
        soundManager.PlaySound(CustomSoundMapping.Map.GiftShakeLoop);
	}
}
