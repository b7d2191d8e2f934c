/*
 * Shows an out-of-lives modal with the energy countdown from TickerService while on screen, a
 * soft-currency refill, a store-purchase fallback and an ask-friends popup. Its started listener
 * is added in Awake and its out-finished listener in Start; both are removed in OnDestroy. The
 * charge-complete and buy-notification listeners go through AddListeners and RemoveListeners
 * instead. The refill cost is re-read from general parameters at every use rather than cached.
 * Closing plays "AnimationOut", and the out-finished signal closes the AppModalView.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Services.Localization;

public class ModalPopupOutOfLives : BaseModalView,IBackButtonListener {
    [Inject] public OutOfLivesPopupAnimationOutFinished outOfLivesPopupAnimationOutFinished { get; set; }
    [Inject] public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }
    [Inject] public TickerService tickerService { get; set;}
    [Inject] public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set;}
    [Inject] public IModalityManager modalityManager {get;set;}
    [Inject] public AskForLivesPopupModalStarted askForLivesPopupModalStarted { get; set; }
    [Inject] public CurrencyStateModel currencyStateModel { get;set;}
    [Inject] public GeneralParameterConfigModel generalParameters {get;set;}
    [Inject] public EnergySystemService energySystemService {get;set;}
    [Inject] public IStoreManager storeManager { get;set;}
    [Inject] public BuyNotificationPopupStarted shopNotificationPopupStarted { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    [Inject] public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }
    [Inject] public DeltaDNAEventsService analytics { get; set;}

    public Text timerCounter;
    public Text refillHardCurrencyText;
    public Button fbButton;

    public Text titleText;
    public Text newLifeText;
    public Text askFriendsText;
    public Text refillNowText;

    /// <summary>
    /// Fetched lazily in OnOutOfLivesPopupModalStarted; ClosePopup relies on that having run.
    /// </summary>
    Animator animator;

    /// <summary>
    /// Gates the timer refresh in Update. It is set when the in-animation is triggered and cleared
    /// by ClosePopup.
    /// </summary>
    public bool popupIsOnScreen;

    private void Translate()
    {
        titleText.text       = GameLocalization.Get("outOfLivesTitle");
        newLifeText.text     = GameLocalization.Get("getMoreLivesNewLife");
        askFriendsText.text  = GameLocalization.Get("commonAskFriends");
        refillNowText.text   = GameLocalization.Get("commonRefillNow");
    }

    protected override void Awake()
    {
        base.Awake();
        Translate();

        // Awake runs before Start, so this listener exists from the view's earliest lifecycle
        // step; OnDestroy removes it.
        outOfLivesPopupModalStarted.AddListener(OnOutOfLivesPopupModalStarted);

        // Shows the refill cost, which defaults to 0 when the parameter is missing.
        refillHardCurrencyText.text = generalParameters.GetInt("EnergyRefillCostSoftCurrency", 0).ToString();
    }

    protected override void Start()
    {
        base.Start();

        outOfLivesPopupAnimationOutFinished.AddListener(OnOutOfLivesPopupAnimationOutFinished);

        // PlayerPrefs.GetInt returns 0 for a missing key, so the social button stays hidden unless
        // the flag was stored as nonzero.
        if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            fbButton.gameObject.SetActive(false);
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        energyChargeCompleteSignal.AddListener(OnEnergyChargeComplete);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        energyChargeCompleteSignal.RemoveListener(OnEnergyChargeComplete);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
    }

    /// <summary>
    /// The counter is refreshed only while popupIsOnScreen is set, so after ClosePopup the text
    /// stops changing during the out animation.
    /// </summary>
    void Update()
    {
        if(popupIsOnScreen)
        {
            timerCounter.text = tickerService.TimerCounter(tickerService.EnergyTimerID);
        }

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        outOfLivesPopupAnimationOutFinished.RemoveListener(OnOutOfLivesPopupAnimationOutFinished);
        outOfLivesPopupModalStarted.RemoveListener(OnOutOfLivesPopupModalStarted);
    }

    /* Back Button Base Methods - START */

    public void SubscribeToBackButtonEvent() { }

    public void UnSubscribeFromBackButtonEvent() { }

    /// <summary>
    /// Back closes the popup without the close sound, which only OnClickHandlerClose plays.
    /// Returning true reports the press as handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        ClosePopup();
        return true;
    }

    /* Back Button Base Methods - END */


    private void OpenHardCurrencyBuyDialog()
    {
        storeManager.BuyItem("StackOfCoins").Done(result => {
            if (result.resultCode == BuyItemResultCode.Success)
            {
                energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
                currencyStateModel.DecreaseCurrency(Currency.SOFT, generalParameters.GetInt("EnergyRefillCostSoftCurrency", 0));
            }
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true, true);
            shopNotificationPopupStarted.Dispatch(result.resultCode, "StackOfCoins", "SOFT");
        });
    }

    private void OpenAskForLivesPopup()
    {
        // The analytics event is sent before the ask-for-lives modal is added.
        analytics.AskFriendsOpenedEvent();

        AppModalHandle modalToShow = new AppModalHandle("Prefabs/Popup/Map/AskForLivesPopup", IModalMaskType.Masked);
        modalityManager.Add(modalToShow, true, true);
        askForLivesPopupModalStarted.Dispatch();
    }

    /// <summary>
    /// Only flags the popup off-screen and starts the out animation; the close happens when the
    /// out-finished signal arrives.
    /// </summary>
    private void ClosePopup()
    {
        popupIsOnScreen = false;
        animator.SetTrigger("AnimationOut");
    }

    /* Button Handlers - START */

    public void OnClickHandlerClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        ClosePopup();
    }

    public void OnClickHandlerAskForLives()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        OpenAskForLivesPopup();
    }

    /// <summary>
    /// With enough soft currency, energy is filled to MaxEnergy and the cost deducted, and this
    /// popup stays open. Otherwise the store purchase flow starts.
    /// </summary>
    public void OnClickHandlerRefillEnergyForHardCurrency()
    {
        if(currencyStateModel.SufficientCurrency(Currency.SOFT,generalParameters.GetInt("EnergyRefillCostSoftCurrency", 0)))
        {
            energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
            currencyStateModel.DecreaseCurrency(Currency.SOFT,generalParameters.GetInt("EnergyRefillCostSoftCurrency", 0));
        }
        else
        {
            OpenHardCurrencyBuyDialog();
        }
    }

    /* Button Handlers - END */

    private void OnOutOfLivesPopupModalStarted()
    {
        if(animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }
        animator.SetTrigger("AnimationIn");
        popupIsOnScreen = true;
    }

    /// <summary>
    /// Closes the AppModalView found on this GameObject once the out animation reports it is done.
    /// </summary>
    private void OnOutOfLivesPopupAnimationOutFinished()
    {
        AppModalView modalView = gameObject.GetComponent<AppModalView>();
        modalView.Close();
    }

    private void OnEnergyChargeComplete()
    {

    }

    private void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {

    }
}
