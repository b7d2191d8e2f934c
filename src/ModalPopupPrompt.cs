/*
 * Drives the modal that offers Facebook gift rewards. The promptStarted signal carries two flags.
 * The first decides whether the gift panel is shown. The second, rewards already received, swaps
 * the bottom text, turns on every check mark and hides the connect button. The handler then has
 * generalServices fill the reward texts and image holders and plays the in-animation. Tapping
 * connect logs in when online and not yet logged in; a successful login grants the rewards and
 * plays the out-animation, as the close button does. When the out-animation reports finished, the
 * reward images are returned, the prompt's level index is recorded and the modal closes.
 */
using TabTale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModalPopupPrompt : GameView
{
	[Inject]
	public NetworkCheck networkCheck { get; set; }

	[Inject]
	public MapStateModel mapStateModel { get; set; }

	[Inject]
	public SocialStateModel socialStateModel { get; set; }

	[Inject]
	public PromptModalStarted promptStarted { get; set; }

	[Inject]
	public ISocialNetworkService facebookService { get; set; }

	[Inject]
	public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }

	[Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public CurrencyStateModel currencyStateModel { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
	public RewardItemConfigModel rewardItemConfigModel { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public GeneralServices generalServices { get; set; }

	[Inject]
	public IStoreManager storeManager { get; set; }

	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }

	[Inject]
	public CurrencyStateChanged currencyStateChanged { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

    /// <summary>
    /// Fetched lazily on the first prompt start; the close and login paths call SetTrigger on it,
    /// so they rely on that start having run first.
    /// </summary>
    private Animator animator;

	public GameObject faceBookGift;

	public GameObject sale;

	public GameObject rewardUnlockItemImageHolder;

	public Text rewardUnlockItemText;

	public Text rewardSoftCurrencyNumberText;

	public Text rewardHardCurrencyNumberText;

	public Text rewardTokenNumberText;

	public GameObject rewardTokenImgHolder;

	public Text bottomDescription;

	public GameObject fbButton;

	public GameObject[] checkMarks;

    private Vector3 scaleDownThirtyPct = new Vector3(0.7f, 0.7f, 0.7f);

	public Text title;
	public Text description;
	public Text connectButtonText;

    private void Translate()
    {
        title.text = GameLocalization.Get("facebookPromptScreenTitle");
        description.text = GameLocalization.Get("facebookPromptScreenDescription");
        connectButtonText.text = GameLocalization.Get("facebookPromptScreenConnectButton");
    }

	protected override void Awake ()
	{
		base.Awake ();

        Translate();

        // Subscribed once for the object's lifetime and removed only in OnDestroy, unlike the
        // login listener, which follows enable and disable.
        this.promptStarted.AddListener(OnPromptPopUpStarted);

	}

	protected override void Start ()
	{
		base.Start ();
        promptAnimationOutFinished.AddListener(OnPromptAnimationFinished);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.promptStarted.RemoveListener(OnPromptPopUpStarted);
        promptAnimationOutFinished.RemoveListener(OnPromptAnimationFinished);
    }

	protected override void OnEnable ()
	{
		base.OnEnable ();
        // The login listener exists only while enabled, so a login completing while the popup is
        // disabled is not handled here.
        this.socialLoginCompletedSignal.AddListener(OnLogin);
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
        this.socialLoginCompletedSignal.RemoveListener(OnLogin);
	}

	public void ShowFacebookGiftPanel()
	{
		this.OffAllPanels();
		this.faceBookGift.SetActive (true);
	}

	public void ShowSalePanel()
	{
		this.OffAllPanels();
		this.sale.SetActive(true);
	}

	public void OnFacebookButtonClick()
	{
        this.soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		// Offline taps show the no-connection popup; an already logged-in player gets nothing
		// beyond the tap sound, since only Login leads to OnLogin and the reward.
		if (networkCheck.HasInternetConnection ())
		{
			if (!this.generalServices.FacebookIsLogged ())
			{
				this.facebookService.Login ();
			}
		}
		else
		{
			networkCheck.ShowNoConnectionPopup ();
		}
	}

	public void OnCloseButtonClick()
	{
        this.soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

		BackAnimation ();
	}

    private void OnPromptPopUpStarted(bool showFbprompt, bool fbRewardsAlreadyReceived)
    {
        if (showFbprompt)
        {
            ShowFacebookGiftPanel();
        }

        // With rewards already received the connect button is hidden, so this screen offers no way
        // to start another login.
        if (fbRewardsAlreadyReceived)
        {
            this.bottomDescription.text = "Facebook Rewards";

            for (int i = 0; i < checkMarks.Length; i++)
            {
                this.checkMarks[i].SetActive(true);
            }

            this.fbButton.SetActive(false);
        }

        if (this.animator == null)
            this.animator = gameObject.GetComponent<Animator>();

        // Fills the soft currency, token and unlock-item reward displays before the in-animation
        // starts, so they are set when the panel appears.
        this.generalServices.SetFbRewardsOnPromptScreen(this.rewardSoftCurrencyNumberText, this.rewardTokenImgHolder, this.rewardTokenNumberText, this.rewardUnlockItemImageHolder, this.rewardUnlockItemText, "promptImage", "image");

        this.animator.SetTrigger("AnimationIn");
    }

	private void BackAnimation()
	{
		this.animator.SetTrigger("AnimationOut");
	}

	private void OffAllPanels()
	{
		this.faceBookGift.SetActive(false);
		this.sale.SetActive(false);
	}

    private void OnPromptAnimationFinished()
    {
        // Hands the images placed in both holders back to their return points before the modal
        // closes.
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(rewardTokenImgHolder);
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(rewardUnlockItemImageHolder);
        // Marks the level index from PromptManager as one where the prompt was shown.
        this.mapStateModel.AddLevelIndexWhereFBookShowed(PromptManager.GetPromptLevelIndex);
        gameObject.GetComponent<AppModalView>().Close();
    }

    private void OnLogin(bool success, string message) {
        if (success)
        {
            this.generalServices.GiveTheFbRewardsToPlayer();
            BackAnimation();
            // The listener is dropped right after a success, so a later login signal while still
            // enabled does not grant the rewards twice; after a failure it stays, letting the
            // player try again.
            this.socialLoginCompletedSignal.RemoveListener(OnLogin);
        }
    }

    private bool IsLoggedInAndVerified()
    {
        return facebookService.IsLoggedIn
            && socialStateModel.GetState().facebookId == facebookService.UserId;
    }
}
