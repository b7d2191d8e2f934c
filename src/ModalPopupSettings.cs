/*
 * Drives a settings popup that localizes its labels, opens and closes through animator triggers,
 * toggles the main sound and music layers, and shows Facebook and game-service connection state on
 * buttons and checkmarks. Awake subscribes to the modal-started signal. Its handler fetches the
 * Animator, plays the entry animation and refreshes every status. Start subscribes to the login,
 * animation-finished and sync signals, and OnDestroy removes all five listeners. Closing goes
 * through the "AnimationOut" trigger, and the view itself closes only when the
 * animation-out-finished signal arrives. When a model sync completes, the popup closes and the
 * "TapToPlay" scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;


public class ModalPopupSettings : BaseModalView, IBackButtonListener
{
	/// <summary>
	/// Sprite pairs that the Update*ButtonVisual methods swap according to whether each sound layer
	/// is muted.
	/// </summary>
	public Sprite musicOn;
	public Sprite musicOff;
	public Sprite soundOn;
	public Sprite soundOff;
	
	/// <summary>
	/// normalBlueButton backs an unmuted toggle and darkBlueButton a muted one. The status refresh
	/// assigns googleIcon to gameCentarIcon.
	/// </summary>
	public Sprite normalBlueButton;
	public Sprite darkBlueButton;
	public Sprite googleIcon;
	public Sprite iosIcon;

	public Image musicButtonIcon;
	public Image soundButtonIcon;
	public Image musicButtonBg;
	public Image soundButtonBg;
	public Button fbButton;
	public GameObject fbCheckmark;
	public GameObject GooglePlayButton;
	public Image gameCentarIcon;
	public GameObject GooglePlayCheck;
	public GameObject RestorePurchasesButton;
	public GameObject googlePlayPanel;
	public Text connectLabel;
	public Text versionNumber;
	
	public Text dailyGiftTitleText;
	public Text soundTitleText;
	public Text musicTitleText;
	public Text replayTitleText;
	public Text connectText;
	public Text leaderboardText;
	public Text achievementText;
	public Text loginToPlayText;
	public Text restorePurchaseButtonText;
	public Text moreGamesButtonText;
	public Text creditsButtonText;
	public Text privacyPolicyButtonText;
	
	/// <summary>
	/// Fetched lazily on the first modal-started signal. CloseSetting uses it, so closing expects
	/// the popup to have been opened first.
	/// </summary>
	private Animator animator;

	
	/// <summary>
	/// Set to true by ShowGooglePanel and then copied to the panel's active state.
	/// </summary>
	private bool showGPPanel;

	/// <summary>
	/// Desired UI states computed by CheckButtonsAndLabelsStatus_new before they are pushed to the
	/// buttons and checkmarks.
	/// </summary>
	private bool fbButtonStatus;
	private bool accountButtonStatus;
	private bool fbCheckmarkStatus;
	private bool accountCheckmarkStatus;
	
	[Inject] public SettingsPopupAnimationInFinished settingsPopupAnimationInFinished { get; set; }
	[Inject] public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }
	[Inject] public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }
	[Inject] public SoundManager soundManager { get; set; }
	[Inject] public NetworkCheck networkCheck { get; set; }
	[Inject] public ItemServices itemServices { get; set; }
	[Inject] public GeneralServices generalServices { get; set; }
	[Inject] public IModalityManager modalityManager { get; set; }
	[Inject] public PromptModalStarted promptModalStarted { get; set; }
	[Inject] public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }
	[Inject] public InventoryStateModel inventoryStateModel { get; set; }
	[Inject] public ISocialService socialService { get; set; }
	[Inject] public ModalCreditsAnimationIN modalCreditsAnimationIN { get; set; }
	[Inject] public RequestAppShelfSignal requestAppShelfSignal { get; set; }	
	[Inject] public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }	
	[Inject] public ModelSyncService modelSyncService { get; set; }	
	[Inject] public DailyRewardModalStarted dailyRewardModalStarted { get; set; }	
	[Inject] public RestorePurchaseClicked restorePurchaseClicked { get; set; }
	[Inject] public ISocialNetworkService facebookService { get; set; }
	[Inject] public ISocialNetworkService socialNetworkService { get; set; }
	[Inject] public ILocationManager locationManager { get; set; }

	[Inject] public SocialSync socialSync { get; set; }
	
	
	/// <summary>
	/// Replaces each label's text with the localized string for its key. It runs from Awake, so the
	/// texts are set before the popup is first shown.
	/// </summary>
	private void Translate()
	{
		dailyGiftTitleText.text = GameLocalization.Get("settingsDailyGift");
		soundTitleText.text = GameLocalization.Get("settingsSound");
		musicTitleText.text = GameLocalization.Get("settingsMusic");
		replayTitleText.text = GameLocalization.Get("settingsReplayStory");
		connectText.text = GameLocalization.Get("commonConnect");
		leaderboardText.text = GameLocalization.Get("commonLeaderboardLabel");
		achievementText.text = GameLocalization.Get("settingsAchievements");		
		loginToPlayText.text = GameLocalization.Get("settingsLoginToPlay");
		restorePurchaseButtonText.text = GameLocalization.Get("settingsRestorePurchasesButton");
		moreGamesButtonText.text = GameLocalization.Get("settingsMoreGamesButton");
		creditsButtonText.text = GameLocalization.Get("settingsCreditsButton");
		privacyPolicyButtonText.text = GameLocalization.Get("settingsPrivacyPolicyButton");		
	}
	
	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();
		
		Translate();
		
		// Registered in Awake, earlier than the listeners added in Start, so the opening signal
		// reaches the popup even if it is dispatched before Start runs.
		settingsPopupModalStarted.AddListener(OnSettingsPopupModalStarted);						
		
		// On Android the restore-purchases button is hidden entirely.
		if (Application.platform == RuntimePlatform.Android)		
		{
			RestorePurchasesButton.SetActive(false);
		}
	}
	
	
	// Use this for initialization
	override protected void Start ()
	{	
		base.Start();
		
		// Produces "V" followed by the application's version string.
		versionNumber.text = "V" + Application.version;
		
		CheckButtonsAndLabelsStatus();
		
		socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);		
		
		settingsPopupAnimationInFinished.AddListener(OnSettingsPopupAnimationInFinished);
		settingsPopupAnimationOutFinished.AddListener(OnSettingsPopupAnimationOutFinished);
		modelSyncCompletedSignal.AddListener(ReLoadGameAfterSync);	
	}

	

	private void CheckButtonsAndLabelsStatus()
	{	
		// PlayerPrefs.GetInt returns 0 for a missing key, so an unset preference counts as not
		// allowed. Both connect buttons are disabled and the label is replaced. The early return
		// leaves the checkmarks and the panel as they were.
		if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0) 
		{
			fbButton.interactable = false;
			GooglePlayButton.GetComponent<Button>().interactable = false;
			
			connectLabel.text = GameLocalization.Get("settingsNotAllowedConnect");
			
			return;
		}
		// Online and logged in: the button is disabled and the checkmark shown. Missing
		// verification or a missing "FbConnect" item only logs an error and does not change that
		// state. Online and not logged in: the button is enabled. Offline: the button is disabled
		// and the checkmark hidden, even for a logged-in user.
		if(networkCheck.HasInternetConnection()) {
			if(generalServices.FacebookIsLogged()) {
				if(!generalServices.isFbVerified())  {
					UnityEngine.Debug.LogError("SUSPISIOS CASE, INVESTIGATE isFbVerified() in general service");
				}
				if(!inventoryStateModel.HasItem("FbConnect")) {
					UnityEngine.Debug.LogError("SUSPISIOS CASE, INVESTIGATE FbConnect");
				}
				fbButton.interactable = false;
				fbCheckmark.SetActive(true);
			}
			else {
				fbButton.interactable = true;
				
				fbCheckmark.SetActive(false);
			}
		}
		else {
			fbButton.interactable = false;
			fbCheckmark.SetActive(false);
			
		}
		
		gameCentarIcon.sprite = googleIcon;		
		// Offline, only the button is disabled and the checkmark keeps its previous state. When
		// authenticated, the checkmark and panel are shown, and ShowGooglePanel also sends a sync
		// request.
		if(networkCheck.HasInternetConnection()) {
			if(socialService.IsAuthenticated) {
				GooglePlayCheck.SetActive(true);
				GooglePlayButton.GetComponent<Button>().interactable = false;
				ShowGooglePanel();
			}
			else {
				GooglePlayButton.GetComponent<Button>().interactable = true;
				
			}
		}
		else {
			GooglePlayButton.GetComponent<Button>().interactable = false;
		}							
	}

	
	private void CheckButtonsAndLabelsStatus_new()
	{   
		// Every flag needs the preference to equal 1 and a working connection. Button flags are
		// true when not yet connected and checkmark flags when connected. Example: allowed, online
		// and logged into Facebook gives fbButtonStatus false and fbCheckmarkStatus true.
		fbButtonStatus						=	(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) && networkCheck.HasInternetConnection() && !generalServices.FacebookIsLogged();
		fbCheckmarkStatus					=	(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) && networkCheck.HasInternetConnection() && generalServices.FacebookIsLogged();
		accountButtonStatus					=	(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) && networkCheck.HasInternetConnection() && !socialService.IsAuthenticated;
		accountCheckmarkStatus				=	(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) && networkCheck.HasInternetConnection() && socialService.IsAuthenticated;	
		
		gameCentarIcon.sprite = googleIcon;		
		if (accountCheckmarkStatus)			
			ShowGooglePanel();
		
		fbButton.interactable 					= fbButtonStatus;
		fbCheckmark.SetActive 					(fbCheckmarkStatus);

		GooglePlayButton.GetComponent<Button>().interactable 	= accountButtonStatus;
		GooglePlayCheck.SetActive 				(accountCheckmarkStatus);
		
		// The label is visible only while the account button is interactable. When social
		// networking is disallowed the label is hidden, but its text is still set.
		connectLabel.gameObject.SetActive		(accountButtonStatus);
		if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0) 
			connectLabel.text = GameLocalization.Get("settingsNotAllowedConnect");
		
		// Offline overrides: the flags above are all false without a connection, so existing
		// sessions get their checkmarks back here. For example, offline and authenticated leaves
		// accountCheckmarkStatus false, and this line turns the check on.
		if (!networkCheck.HasInternetConnection() && socialService.IsAuthenticated)
			GooglePlayCheck.SetActive(true);
		
		if (!networkCheck.HasInternetConnection() && generalServices.FacebookIsLogged())
			fbCheckmark.SetActive(true);					
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Unsubscribes so the signals stop calling into the destroyed view.
		settingsPopupAnimationInFinished.RemoveListener(OnSettingsPopupAnimationInFinished);
		settingsPopupAnimationOutFinished.RemoveListener(OnSettingsPopupAnimationOutFinished);		
		settingsPopupModalStarted.RemoveListener(OnSettingsPopupModalStarted);		
		socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);		
		modelSyncCompletedSignal.RemoveListener(ReLoadGameAfterSync);		
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	}	
	
	public void onPolicyButtonClick() {
		Application.OpenURL("http://www.publisher.example/privacy_policy.html");
	}
	
	public void OnCreditsButtonCliced() {		
		
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/CreditsPanel", IModalMaskType.Masked), true, true);
		modalCreditsAnimationIN.Dispatch();		
	}
	
	public void OnClickHandlerClose()
	{
		CloseSetting();
	}
	
	public void OnClickHandlerFb()
	{
		// Online and not logged in: a user without the "FbConnect" item sees the prompt popup, and
		// one who has it logs in directly. Offline clicks disable the button and hide the
		// checkmark.
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		
		if(networkCheck.HasInternetConnection()) {
			if(!generalServices.FacebookIsLogged()) {
				if(!inventoryStateModel.HasItem("FbConnect"))	{
					modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
					promptModalStarted.Dispatch(true, false);
				}
				else {
					facebookService.Login();
				}
			}
			else {
				fbButton.interactable = false;
				if(!generalServices.isFbVerified())  {
					UnityEngine.Debug.LogError("SUSPISIOS CASE, INVESTIGATE isFbVerified() in general service");
				}
			}
		}
		else {
			fbButton.interactable = false;
			fbCheckmark.SetActive(false);
		}
	}
	
	public void OnClickHandlerGooglePlay()
	{
		if(networkCheck.HasInternetConnection()) {
			if(socialService.IsAuthenticated) {
				GooglePlayCheck.SetActive(true);
				ShowGooglePanel();
				GooglePlayButton.GetComponent<Button>().interactable = false;
			}
			else {
				// The handler is attached before Authenticate so that the result is caught, and
				// OnSocialLoginCompleted detaches itself. Clicks while offline do nothing.
				socialService.onAuthenticateEvent += OnSocialLoginCompleted;
				socialService.Authenticate();		
			}
		}
	}
	
	public void OnClickHandlerLeaderboard() {
		socialService.ShowLeaderboard();
	}
	
	public void OnClickHandlerAchievement()	{
		socialService.ShowAchievements();
	}
	
	public void OnClickReplayButton()	{
		PlayVideoAgain();
	}
	
	public void OnClickHandlerDailyReward()	{	
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/DailyRewardPopUp", IModalMaskType.NonMasked), true, true);
		dailyRewardModalStarted.Dispatch();
	}
	
	public void OnClickHandlerRestorePurchase()
	{
		restorePurchaseClicked.Dispatch();
	}
	
	private void CloseSetting()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
		// Only starts the exit animation. OnSettingsPopupAnimationOutFinished closes the view
		// after the out-finished signal.
		animator.SetTrigger("AnimationOut");
	}
	
	private void ShowGooglePanel()
	{
		// ShowGooglePanel sets the panel visible on every call. The status refresh calls it
		// whenever the account is authenticated, and it runs on open, on focus and on resume,
		// so repeated refreshes keep the panel shown.
		showGPPanel = true;
		
		googlePlayPanel.SetActive(showGPPanel);
		
		AskForSync();
	}
	
	private void AskForSync()
	{
		// Packs the profile fields of socialNetworkService, tagged as PlayServices and
		// user-initiated, and passes them to socialSync. ShowGooglePanel calls this, so each
		// refresh while authenticated sends another request.
		SocialConnectData data = new SocialConnectData();
		data.network = SocialNetwork.PlayServices;
		data.email = socialNetworkService.Email;
		data.photoUrl = socialNetworkService.PhotoUrl;
		data.userName = socialNetworkService.UserName;
		data.userId = socialNetworkService.UserId;
		data.userToken = socialNetworkService.UserToken;
		data.initiatedByUser = true;
		socialSync.ConnectToNetwork(data);
	}
	
	private void ReLoadGameAfterSync()
	{
		CloseSetting();
		
		// Loading a scene by name replaces the current scene, so the popup is torn down with it.
		Application.LoadLevel("TapToPlay");
	}
	
	void OnSettingsPopupModalStarted()
	{
		// The Animator is looked up once and reused on later openings.
		if(animator == null)
		{
			animator = this.gameObject.GetComponent<Animator>();		
		}		
		animator.SetTrigger("AnimationIn");
		
		// Statuses and sound visuals are recomputed on every opening, so changes made since the
		// last opening appear.
		CheckButtonsAndLabelsStatus();
		
		// Update UI		
		UpdateSoundButtonVisual();
		UpdateMusicButtonVisual();
	}
	
	private void OnSettingsPopupAnimationInFinished()
	{
	}
	
	private void OnApplicationFocus(bool focusStatus) 
	{
		// Regaining focus re-checks the connection and login state, which may have changed while
		// the app was in the background.
		if (focusStatus)		
			CheckButtonsAndLabelsStatus();		
	}
	
	void OnApplicationPause(bool pauseStatus) 
	{
		// pauseStatus is false on resume, so the status refresh runs when the app comes back.
		if (!pauseStatus)
			CheckButtonsAndLabelsStatus();		
	}
		
	private void OnSettingsPopupAnimationOutFinished()
	{
		// Runs after the exit animation ends, which is what actually closes the modal.
		this.gameObject.GetComponent<AppModalView>().Close();
	}
	
	public void OnSocialLoginCompleted(bool success)
	{		
		// Success mirrors the authenticated branch of the status refresh. Failure re-enables the
		// button so the user can retry.
		if(success) {
			GooglePlayCheck.SetActive(true);
			GooglePlayButton.GetComponent<Button>().interactable = false;
			ShowGooglePanel();
		}
		else {
			GooglePlayCheck.SetActive(false);
			GooglePlayButton.GetComponent<Button>().interactable = true;
		}
		socialService.onAuthenticateEvent -= OnSocialLoginCompleted;
	}
	
	public   void OnSoundToggleButton()
	{
		// Flips the mute state of the main layer, then redraws the button to match.
		if(soundManager.IsLayerMuted(SoundLayer.Main)) {
			soundManager.UnMuteSoundLayer(SoundLayer.Main);        		
		}
		else {			
			soundManager.MuteSoundLayer(SoundLayer.Main);
		}		
		UpdateSoundButtonVisual();
	}	
	
	public void OnMusicToggleButton()
	{
		if(soundManager.IsLayerMuted(SoundLayer.Music)) {
			soundManager.UnMuteSoundLayer(SoundLayer.Music);        				
		}
		else {						
			soundManager.MuteSoundLayer(SoundLayer.Music);
		}		
		UpdateMusicButtonVisual();
	}
	
	public void  UpdateSoundButtonVisual()
	{
		// Muted shows the dark background and the off icon. SetNativeSize resizes the icon to the
		// pixel size of the sprite just assigned.
		if(soundManager.IsLayerMuted(SoundLayer.Main)) {
			soundButtonBg.sprite = darkBlueButton;
			soundButtonIcon.sprite = soundOff;                
		}
		else {
			soundButtonBg.sprite = normalBlueButton;
			soundButtonIcon.sprite = soundOn;
		}
		soundButtonIcon.SetNativeSize();
	}
	
	public void UpdateMusicButtonVisual()
	{
		if(soundManager.IsLayerMuted(SoundLayer.Music)) {
			musicButtonBg.sprite = darkBlueButton;
			musicButtonIcon.sprite = musicOff;			
		}
		else {
			musicButtonBg.sprite = normalBlueButton;
			musicButtonIcon.sprite = musicOn;
		}
		musicButtonIcon.SetNativeSize();
	}
	
	private void PlayVideoAgain()
	{
		// Plays the intro movie full screen on a black background with no playback controls.
		Handheld.PlayFullScreenMovie("IntroVideo/storyboardgarfild.mp4", Color.black, FullScreenMovieControlMode.Hidden);
	}
	
	private void OnSocialLoginCompletedSignal(bool status, string  msg)
	{
		if(status) {
			fbCheckmark.SetActive(true);						
			// After the first successful login this listener removes itself, so later signals no
			// longer touch the checkmark.
			socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);			
		}
	}
		
	public void SubscribeToBackButtonEvent()
	{
		
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
		
	}
	
	public bool HandleBackButtonPress()
	{
		// Returns true in every case, so the back press counts as handled. The popup closes only
		// while the location manager reports its view as not visible.
		if(!locationManager.IsViewVisible())
			CloseSetting();		
		
		return true;
	}	
}
