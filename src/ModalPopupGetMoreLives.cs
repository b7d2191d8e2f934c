/*
 * Shows a modal that offers more lives through a countdown to the next energy charge, an instant
 * refill paid in soft currency and an ask-friends popup. The view stays idle until
 * getMoreLivesPopupModalStarted fires, which plays the "AnimationIn" trigger. Closing plays
 * "AnimationOut", and the AppModalView is closed only when the out-finished signal arrives. The
 * refill cost is read once in OnRegister and shared by the refill button and the purchase
 * callback. Update rewrites the timer every frame and uses energyFull so the label text is
 * switched only when energy stops being full.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Services.Localization;

public class ModalPopupGetMoreLives : BaseModalView,IBackButtonListener {

    [Inject] public GetMoreLivesPopupAnimationOutFinished getMoreLivesPopupAnimationOutFinished { get; set; }
    [Inject] public GetMoreLivesPopupModalStarted getMoreLivesPopupModalStarted { get; set; }
    [Inject] public TickerService tickerService { get; set;}
    [Inject] public EnergySystemService energySystemService {get;set;}
    [Inject] public IModalityManager modalityManager {get;set;}
    [Inject] public AskForLivesPopupModalStarted askForLivesPopupModalStarted { get; set; }
    [Inject] public SoundManager soundManager                           {get;set;}
    [Inject] public CurrencyStateModel currencyStateModel { get;set;}
    [Inject] public GeneralParameterConfigModel generalParameters {get;set;}

    [Inject] public IStoreManager storeManager { get;set;}

    [Inject] public BuyNotificationPopupStarted buyNotificationPopupStarted { get; set; }

    public Text timerText;
    public Text timerCounter;
    public Text refillHardCurrencyText;
    public Button fbButton;

    public Text titleText;
    public Text newLifeText;
    public Text ascFriendsText;
    public Text RefilNowText;

    /// <summary>
    /// Cached by Translate so that Update can swap between the two labels every frame without
    /// looking them up again.
    /// </summary>
    private string newLifeTranslated = string.Empty;
    private string newLifeFullTranslated = string.Empty;

    /// <summary>
    /// Fetched lazily in OnGetMoreLivesPopupModalStarted, so ClosePopup relies on that signal
    /// having arrived first.
    /// </summary>
    Animator animator;

    /// <summary>
    /// Set true when the in-animation is triggered and false in ClosePopup.
    /// </summary>
    public bool popupIsOnScreen;

    /// <summary>
    /// Records whether the last Update showed the full-energy text. OnRegister sets it true, so the
    /// first frame with energy below full writes newLifeTranslated exactly once.
    /// </summary>
    public bool energyFull;

    /// <summary>
    /// Read from general parameters with a default of 0, so a missing key makes the refill cost
    /// nothing.
    /// </summary>
    private int energyRefillCostSoftCurrency;


    private void Translate()
    {
        newLifeTranslated     = GameLocalization.Get("getMoreLivesNewLife");
        newLifeFullTranslated = GameLocalization.Get("getMoreLivesNewLifeFull");
        titleText.text        = GameLocalization.Get("getMoreLivesTitle");
        newLifeText.text      = newLifeTranslated;
        ascFriendsText.text   = GameLocalization.Get("commonAskFriends");
        RefilNowText.text     = GameLocalization.Get("commonRefillNow");
    }

    protected override void Awake()
    {
        base.Awake();
        Translate();
    }

    protected override void OnRegister()
    {
        base.OnRegister();

        energyRefillCostSoftCurrency    = generalParameters.GetInt("EnergyRefillCostSoftCurrency", 0);
        refillHardCurrencyText.text     = energyRefillCostSoftCurrency.ToString();
        energyFull                      = true;

        // PlayerPrefs.GetInt returns 0 for a missing key, so the social button is hidden unless
        // the flag was stored as nonzero.
        if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            fbButton.gameObject.SetActive(false);
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        getMoreLivesPopupModalStarted.AddListener(OnGetMoreLivesPopupModalStarted);
        getMoreLivesPopupAnimationOutFinished.AddListener(OnGetMoreLivesPopupAnimationOutFinished);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        getMoreLivesPopupAnimationOutFinished.RemoveListener(OnGetMoreLivesPopupAnimationOutFinished);
        getMoreLivesPopupModalStarted.RemoveListener(OnGetMoreLivesPopupModalStarted);
    }

    /// <summary>
    /// When energy is full, this sets the full-energy label and blanks the counter every frame.
    /// Otherwise it switches the label only on the transition and refreshes the countdown every
    /// frame. Example: energy drops from 5/5 to 4/5, energyFull is still true, so the label changes
    /// and the flag clears; later frames update only the counter.
    /// </summary>
    void Update()
    {
        if(energySystemService.IsEnergyFull)
        {
            timerText.text = newLifeFullTranslated;
            timerCounter.text = string.Empty;
            energyFull = true;
        }
        else
        {
            if(energyFull)
            {
                timerText.text = newLifeTranslated;
                energyFull = false;
            }

            timerCounter.text = energySystemService.TimeLeftUntilNextCharge(null);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void OpenAskForLivesPopup()
    {
        AppModalHandle modalToShow = new AppModalHandle("Prefabs/Popup/Map/AskForLivesPopup", IModalMaskType.Masked);
        // The handle is registered with the modality manager before the started signal is
        // dispatched, so the new popup's view can receive it.
        modalityManager.Add(modalToShow, true, true);
        askForLivesPopupModalStarted.Dispatch();
    }

    /// <summary>
    /// Buys the "StackOfCoins" store item, and the Done callback handles the outcome. On Success it
    /// fills energy to MaxEnergy and deducts energyRefillCostSoftCurrency in soft currency. On any
    /// result it opens the shop notification popup and passes it the result code. This popup stays
    /// open throughout.
    /// </summary>
    private void OpenHardCurrencyBuyDialog()
    {
        storeManager.BuyItem("StackOfCoins").Done(result => {
            if (result.resultCode == BuyItemResultCode.Success)
            {
                energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
                currencyStateModel.DecreaseCurrency(Currency.SOFT, energyRefillCostSoftCurrency);
            }
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true, true);
            buyNotificationPopupStarted.Dispatch(result.resultCode, "StackOfCoins", "SOFT");
        });
    }

    /// <summary>
    /// Does not close the modal itself. The out animation's finish signal reaches
    /// OnGetMoreLivesPopupAnimationOutFinished, and that method closes the AppModalView.
    /// </summary>
    private void ClosePopup()
    {
        popupIsOnScreen = false;
        animator.SetTrigger("AnimationOut");
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        }
    
    public void OnClickHandlerClose()
    {
        ClosePopup();
    }

    public void OnClickHandlerAskForLives()
    {
        // Repeats the OnRegister check, so the handler does nothing while social features are off.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed")==0)
        {
            return;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        OpenAskForLivesPopup();
    }

    public void OnClickHandlerRefillEnergyForHardCurrency()
    {
        // With enough soft currency, energy is refilled directly and the popup closes. Example:
        // cost 10 and balance 12 refills energy and leaves a balance of 2. Otherwise the purchase
        // flow opens and this popup stays up.
        if(currencyStateModel.SufficientCurrency(Currency.SOFT,energyRefillCostSoftCurrency))
        {
            energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
            currencyStateModel.DecreaseCurrency(Currency.SOFT,energyRefillCostSoftCurrency);
            ClosePopup();
        }
        else
        {
            OpenHardCurrencyBuyDialog();
        }
    }

    private void OnGetMoreLivesPopupModalStarted()
    {
        if(animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }
        animator.SetTrigger("AnimationIn");
        popupIsOnScreen = true;
    }

    private void OnGetMoreLivesPopupAnimationOutFinished()
    {
            AppModalView modalView = gameObject.GetComponent<AppModalView>();
            modalView.Close();
    }

    public void SubscribeToBackButtonEvent() { }

    public void UnSubscribeFromBackButtonEvent() { }

    /// <summary>
    /// Back acts like the close button, sound included. Returning true reports the press as
    /// handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        ClosePopup();
        return true;
    }
}
