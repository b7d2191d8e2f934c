/*
 * Modal popup that asks the player to connect to the social network. Awake fills the labels from
 * localization. While the popup is enabled, it listens for the login signal and for signals that
 * the popup started and that its in and out animations finished. The start signal plays the
 * in-animation. The no button, the back button or a successful login plays the out-animation, and
 * the out-finished signal stores the "popUpDisplayed" preference as 1 and closes the AppModalView
 * on the same object.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;

public class ModalFacebookPermissionPopup : BaseModalView, IBackButtonListener
{
	Animator dialogAnimation;
	public  Text connectText;
	public  Text description;
	public  Text noThanksButtonLabel;
	

	[Inject]
	public ISocialNetworkService  iSocialNetworkService { get; set; }	
	[Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal {get;set;}
	[Inject]
	public ModalFacebookPermissionPopupStarted modalFacebookPermissionPopupStarted {get;set;}
	[Inject]
	public ModalFacebookPermissionPopupInFinished modalFacebookPermissionPopupInFinished {get;set;}
	[Inject]
	public ModalFacebookPermissionPopupOutFinished modalFacebookPermissionPopupOutFinished {get;set;}
	
	private void Translate()
	{
		connectText.text = GameLocalization.Get("connectText");
		description.text = GameLocalization.Get("facebookPermissionPopupDescription");
		noThanksButtonLabel.text = GameLocalization.Get("facebookPermissionPopupNoThanksLabel");
	}

	protected override void Awake() {
		base.Awake ();		
		Translate ();
	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		// These subscriptions are paired with the removals in OnDisable, so a disabled popup
		// reacts to none of these signals.
		socialLoginCompletedSignal.AddListener(OnLogin);
		modalFacebookPermissionPopupStarted.AddListener(OnModalPopupStart);
		modalFacebookPermissionPopupInFinished.AddListener (OnModalPopupAnimatinIN);
		modalFacebookPermissionPopupOutFinished.AddListener(OnModalPopupAnimatinOUT);	
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();		
		socialLoginCompletedSignal.RemoveListener(OnLogin);	
		modalFacebookPermissionPopupStarted.RemoveListener(OnModalPopupStart);
		modalFacebookPermissionPopupInFinished.RemoveListener (OnModalPopupAnimatinIN);
		modalFacebookPermissionPopupOutFinished.RemoveListener(OnModalPopupAnimatinOUT);
	}
	
	public void OnConnectBtnClicked()
	{
		iSocialNetworkService.Login();
	}
	
	public void OnNOBtnClicked()
	{
	    PlayAnimationOUT();
	}

	void OnModalPopupStart()
	{
		PlayAnimationIN();
	}

	void OnModalPopupAnimatinIN()
	{
	}

	void OnModalPopupAnimatinOUT()
	{
		PlayerPrefs.SetInt("popUpDisplayed",1);//display only once
		gameObject.GetComponent<AppModalView>().Close();
	}

	void PlayAnimationIN()
	{
		// The Animator is looked up on first use and then reused.
		if(dialogAnimation == null)
		{
			dialogAnimation = gameObject.GetComponent<Animator>();
		}
		dialogAnimation.SetTrigger("AnimationIn");
	}

	void PlayAnimationOUT()
	{
		if(dialogAnimation == null)
		{
			dialogAnimation = gameObject.GetComponent<Animator>();
		}
		dialogAnimation.SetTrigger("AnimationOut");
	}

	void Update ()
	{
	}

	void OnLogin(bool isLoggedIn, string userId)
	{
		// A failed login leaves the popup open.
		if(isLoggedIn)
		{
			PlayAnimationOUT();
		}
	}

	/// <summary>
	/// new hides the base member, so a call made through a BaseModalView reference still runs the
	/// base version.
	/// </summary>
	public new void OnModalOpenComplete() {
	}

	public new void OnModalCloseComplete() {
	}
	
	public bool HandleBackButtonPress()
	{
		PlayAnimationOUT();

		// Returning true reports the back press as handled.
		return true;
	}
}
