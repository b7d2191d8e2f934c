/*
 * Shows the rate-us dialog and reports the player's choice. The start signal plays the
 * in-animation. Each of the three buttons stores the never-show toggle in PlayerPrefs, passes its
 * result and the toggle to the rate-us service, and plays the out-animation. The out-finished
 * signal records the level index and closes the modal.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalPopupRateUs : GameView
{

	[Inject]
	public DeltaDNAEventsService analytics { get; set;}

	[Inject]
	public MapStateModel mapStateModel { get; set; }

	[Inject]
	public IRateUsService rateUsService { get; set; }

	[Inject]
	public RateUsStateModel rateUsState { get; set; }

	[Inject]
	public RateUsModalStarted rateUsModalStarted { get; set; }

	[Inject]
	public RateUsAnimationOutFinished rateUsAnimationOutFinished { get; set; }

	[Inject]
	public NetworkCheck networkCheck { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	private Animator animator;

	public Toggle NeverShowToggle;
	public Text titleText;
	public Text subTitleText;
	public Text descRateUsText;
	public Text laterButtonText;
	public Text rateNowButtonText;
	public Text toggleDontShowText;

	private void Translate()
	{
		titleText.text = GameLocalization.Get ("rateUsTitle");
		subTitleText.text = GameLocalization.Get ("rateUsSubTitle");
		descRateUsText.text = GameLocalization.Get ("rateUsDescription");
		laterButtonText.text = GameLocalization.Get ("rateUsLaterButton");
		rateNowButtonText.text = GameLocalization.Get ("rateUsNowButton");
		toggleDontShowText.text = GameLocalization.Get ("rateUsDontShowToggle");
	}

	protected override void Awake ()
	{
		base.Awake ();

		Translate ();

		this.rateUsModalStarted.AddListener(OnRateUsPopUpStarted);
	}

	protected override void Start ()
	{
		base.Start ();
		this.rateUsAnimationOutFinished.AddListener(OnRateUsAnimationFinished);
		// Analytics
		this.analytics.RateGameImpressionEvent();
	}

	public void OnClickHandlerClose()
	{
		// Stored as 1 when the toggle is on and 0 otherwise; Later and Rate write the same key the
		// same way.
		PlayerPrefs.SetInt ("NeverShow", NeverShowToggle.isOn ? 1 : 0);
		this.rateUsService.DialogResultEvent(RateUsDialogResult.Close, NeverShowToggle.isOn);
		BackAnimation ();
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
	}

	public void OnLaterClicked()
	{
		PlayerPrefs.SetInt ("NeverShow", NeverShowToggle.isOn ? 1 : 0);
		this.rateUsService.DialogResultEvent(RateUsDialogResult.Later, NeverShowToggle.isOn);
		// Reports CANCELDONTASK when the toggle is on and CANCEL when off; the Close handler sends
		// no rate event at all.
		this.analytics.RateGameEvent(NeverShowToggle.isOn ? "CANCELDONTASK" : "CANCEL");
		BackAnimation ();
	}

	public void OnRateUsClicked()
	{
		// Offline, the popup stays open and nothing is saved or reported; only the no-connection
		// popup appears.
		if (!this.networkCheck.HasInternetConnection())
		{
			this.networkCheck.ShowNoConnectionPopup();
			return;
		}
		PlayerPrefs.SetInt ("NeverShow", NeverShowToggle.isOn ? 1 : 0);
		this.rateUsService.DialogResultEvent(RateUsDialogResult.Rate, NeverShowToggle.isOn);
		this.analytics.RateGameEvent("RATE");
		BackAnimation ();
	}

	private void OnRateUsPopUpStarted()
	{
		if (this.animator == null)
			this.animator = gameObject.GetComponent<Animator> ();

		this.animator.SetTrigger ("AnimationIn");
	}

	private void OnRateUsAnimationFinished()
	{
		// Marks the level index from RateUsManager as one where the dialog was shown, then closes
		// the modal.
		this.mapStateModel.AddLevelIndexWhereRateUsShowed (RateUsManager.GetRateUsLevelIndex);
		gameObject.GetComponent<AppModalView>().Close();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		this.rateUsModalStarted.RemoveListener(OnRateUsPopUpStarted);
		this.rateUsAnimationOutFinished.RemoveListener(OnRateUsAnimationFinished);
	}

	private void BackAnimation()
	{
		// Needs the animator fetched in OnRateUsPopUpStarted; all three buttons go through here.
		this.animator.SetTrigger("AnimationOut");
	}
}
