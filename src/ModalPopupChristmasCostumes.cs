/*
 * Shows a localized Christmas costumes popup that plays in and out animations on its Animator and
 * closes its modal view afterwards. Start fills the ribbon texts and, when offline, shows the
 * campaign end time from config instead of the timer ribbon. The started signal triggers the in
 * animation, while the close button and the back button both trigger the out animation.
 */
using System;
using UnityEngine;
using strange.extensions.mediation.impl;
using Firebase.Analytics;
using UnityEngine.UI;
using TabTale;
using TabTale.Internationalization;

public class ModalPopupChristmasCostumes : BaseModalView, IBackButtonListener {

	//UI Fields
	public Text newCostumes;
	public Text greenRibbonText;
	public Text blueRibbonText;

	public GameObject redRibbonTimer;
	public GameObject redRibbonRemaining;
	public Text redRibbonText;
	public Animator anim;

	// Injectables :
	[Inject]
	public ChristmasCostumesPopupStarted christmasCostumesPopupStarted {get;set;}

	[Inject]
	public ChristmasCostumesPopupAnimationOutFinished christmasCostumesPopupAnimationOutFinished {get;set;}

	[Inject]
    public NetworkCheck networkCheck {get;set;}

    [Inject]
    public GeneralParameterConfigModel generalParameters {get;set;}

	protected override void Awake()
	{
		base.Awake();

	}

	protected override void Start () {
		base.Start ();
		TranslateText ();

		// Exactly one of the two red ribbon objects is active: the timer when online, the end-time
		// ribbon when offline.
		if (networkCheck.HasInternetConnection ()) {
            redRibbonTimer.SetActive (true);
            redRibbonRemaining.SetActive (false);
		}
		else
        	{
            		redRibbonTimer.SetActive (false);
            		redRibbonRemaining.SetActive (true);

            		// DateTime.Parse throws a FormatException when the parameter is absent (an
            		// empty string) or not a parseable date, so this offline branch needs a valid
            		// config value.
            		DateTime outTime = DateTime.Parse(generalParameters.GetString("CampaignEndDataTime", string.Empty));
            		// The "g" format gives the short date and short time, without seconds, in the
            		// current culture.
            		redRibbonText.text = string.Format("{0:g}", outTime);
        	}
	}

	protected override void AddListeners()
	{
		base.AddListeners();
		// Each listener added here is removed in RemoveListeners, so the pair stays symmetric.
		christmasCostumesPopupStarted.AddListener(StartChristmasPopUp);
		christmasCostumesPopupAnimationOutFinished.AddListener(ChristmasPopUpAnimationOutFinished);
	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();
		christmasCostumesPopupStarted.RemoveListener(StartChristmasPopUp);
		christmasCostumesPopupAnimationOutFinished.RemoveListener(ChristmasPopUpAnimationOutFinished);
	}

	private void TranslateText()
	{
		newCostumes.text = GameLocalization.Get("christmasNewCostumes");
		greenRibbonText.text = GameLocalization.Get("christmasGreenRibbon");
		blueRibbonText.text = GameLocalization.Get("christmasBlueRibbon");
	}

	private void Update()
    {
    }

	private void StartChristmasPopUp()
	{
		anim.SetTrigger("AnimationIn");
	}

	private void ChristmasPopUpAnimationOutFinished()
	{

	}

	//Modal view out animation finished
	public void  ChristmasAnimationOutFinished()
	{
		// Needs an AppModalView on this same GameObject; otherwise GetComponent returns null.
		gameObject.GetComponent<AppModalView>().Close();
	}

	//When the popup close button has been clicked
	public void OnClickHandlerClose(){
		anim.SetTrigger("AnimationOut");
	}

	public void SubscribeToBackButtonEvent(){
	}

	public void UnSubscribeFromBackButtonEvent(){
	}

	public bool HandleBackButtonPress(){
		anim.SetTrigger("AnimationOut");
		// Returning true marks the back press as handled.
		return true;
	}
}
