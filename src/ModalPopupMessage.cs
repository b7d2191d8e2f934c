/*
 * Runs an inbox modal with two tabs, messages and prizes, that share one ScrollRect whose content
 * is swapped to the active tab's RectTransform. On messagesPopupModalStarted it rebuilds both
 * lists through messagesListView, selects the message tab, reports the message count to analytics
 * and plays "AnimationIn". Closing plays "AnimationOut", and only the out-finished signal closes
 * the AppModalView. When a mystery box reward popup finishes, openMysteryBoxSignal is dispatched
 * again for as long as the premium box quantity stays above zero. A concluded event refreshes both
 * lists while the popup is open.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Services.Localization;

public class ModalPopupMessage : BaseModalView, IBackButtonListener
{ 

    [Inject] public MessagesPopupAnimationInFinished messagesPopupAnimationInFinished { get; set; }
    [Inject] public MessagesPopupAnimationOutFinished messagesPopupAnimationOutFinished { get; set; }
    [Inject] public MessagesPopupModalStarted messagesPopupModalStarted { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    [Inject] public NetworkCheck networkCheck { get; set; }
    [Inject] public EventConcludedSignal eventConcludedSignal { get; set;}
    [Inject] public DeltaDNAEventsService analytics { get; set;}
    [Inject] public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }
    [Inject] public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public ItemServices itemServices { get; set; }

    /// <summary>
    /// One scroll view serves both tabs; EnableTab points its content at whichever list is shown.
    /// </summary>
    public ScrollRect scrollRect;

    public RectTransform contentMessage;
    public RectTransform contentPrizes;

    public GameObject tabMessagesEnabled;
    public GameObject tabMessagesDisabled;
    public GameObject tabPrizesEnabled;
    public GameObject tabPrizesDisabled;

    public GameObject checkAll;
    public GameObject sendButton;
    public Animator animator;

    public MessagesListView messagesListView;

    public Text inboxTitleText;
    public Text messagesTabActiveText;
    public Text prizesActiveText;
    public Text messagesTabInactiveText;
    public Text prizesInactiveText;

    /// <summary>
    /// Passed to EnableTab and to MessagesListView.CheckSendButton to say which list's state
    /// applies.
    /// </summary>
    public enum MessagesTabs
    {
        MESSAGE = 0,
        PRIZES = 1
    }

    private void Translate()
    {
        inboxTitleText.text         = GameLocalization.Get("messageInboxTitle");
        messagesTabActiveText.text  = GameLocalization.Get("messageMessageTab");
        messagesTabInactiveText.text= GameLocalization.Get("messageMessageTab");
        prizesActiveText.text       = GameLocalization.Get("messagePrizesTab");
        prizesInactiveText.text     = GameLocalization.Get("messagePrizesTab");
    }

    protected override void Awake()
    {
        base.Awake();
        Translate();
    }

    protected override void Start()
    {
        // Puts the popup in the message-tab layout before the started signal arrives.
        EnableTab(MessagesTabs.MESSAGE);
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        messagesPopupAnimationInFinished.AddListener(OnMessagesPopupAnimationInFinished);
        messagesPopupAnimationOutFinished.AddListener(OnMessagesPopupAnimationOutFinished);
        messagesPopupModalStarted.AddListener(OnMessagesPopupModalStarted);
        eventConcludedSignal.AddListener(OnEventConcludedSignal);
        modalMysteryBoxRewardOutFinished.AddListener(OnPremiumBoxClosed);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        messagesPopupAnimationInFinished.RemoveListener(OnMessagesPopupAnimationInFinished);
        messagesPopupAnimationOutFinished.RemoveListener(OnMessagesPopupAnimationOutFinished);
        messagesPopupModalStarted.RemoveListener(OnMessagesPopupModalStarted);
        eventConcludedSignal.RemoveListener(OnEventConcludedSignal);
        modalMysteryBoxRewardOutFinished.RemoveListener(OnPremiumBoxClosed);
    }

    /// <summary>
    /// Swaps visible content, tab graphics and list checks for the chosen tab. The selected tab
    /// activates its "Disabled" object, and the other tab activates its "Enabled" object. Example:
    /// choosing MESSAGE turns on tabMessagesDisabled and tabPrizesEnabled.
    /// </summary>
    private void EnableTab(MessagesTabs enableTab)
    {
        if(enableTab == MessagesTabs.MESSAGE)
        {

            contentMessage.gameObject.SetActive(true);
            contentPrizes.gameObject.SetActive(false);

            // The ScrollRect holds a single content transform, so it must be reassigned or
            // scrolling would drive the hidden list.
            scrollRect.content =contentMessage;

            tabMessagesEnabled.SetActive(false);
            tabMessagesDisabled.SetActive(true);
            tabPrizesEnabled.SetActive(true);
            tabPrizesDisabled.SetActive(false);

            // checkAll is hidden on both tabs.
            checkAll.SetActive(false);

            messagesListView.CheckSendButton(ModalPopupMessage.MessagesTabs.MESSAGE);

            // Toggle states are reset only on the message tab; the prize tab calls
            // CheckPrizesScroll instead.
            messagesListView.SetAllToggleCheck();

        }else
        {

            contentMessage.gameObject.SetActive(false);
            contentPrizes.gameObject.SetActive(true);

            scrollRect.content = contentPrizes;

            tabPrizesEnabled.SetActive(false);
            tabPrizesDisabled.SetActive(true);
            tabMessagesEnabled.SetActive(true);
            tabMessagesDisabled.SetActive(false);

            checkAll.SetActive(false);

            messagesListView.CheckSendButton(ModalPopupMessage.MessagesTabs.PRIZES);

            messagesListView.CheckPrizesScroll();
        }
    }

    public void OnPremiumBoxClosed()
    {
        CheckPremiumBoxes();
    }

    /// <summary>
    /// Looks up the config entry and the owned quantity for "MysteryBoxPremium" and dispatches the
    /// open signal only when the quantity is positive. Example: with 2 owned it dispatches; with 0
    /// nothing happens.
    /// </summary>
    private void CheckPremiumBoxes()
    {
        ItemConfigData itemConfigData = itemConfigModel.GetItem("MysteryBoxPremium");
        int inAppItemQuantity = itemServices.GetQuantityForItem("MysteryBoxPremium");

        if (inAppItemQuantity > 0)
        {
            openMysteryBoxSignal.Dispatch(itemConfigData);
        }
    }

    ///* Button Handlers *///

    public void OnClickHandlerClose()
    {
        CloseMassagePopup();
    }

    public void OnClickHandlerMessages()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        EnableTab(MessagesTabs.MESSAGE);
    }

    public void OnClickHandlerPrizes()
    {
        // The prize tab requires a connection. Without one, the no-connection popup is shown and
        // the current tab stays selected.
        if (networkCheck.HasInternetConnection())
        {
            soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
            EnableTab(MessagesTabs.PRIZES);
        }
        else
        {
            networkCheck.ShowNoConnectionPopup();
        }
    }


    /// <summary>
    /// Only starts the out animation; no flag guards it, so each press sets the trigger again.
    /// OnMessagesPopupAnimationOutFinished performs the actual close.
    /// </summary>
    private void CloseMassagePopup()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        animator.SetTrigger("AnimationOut");
    }



    /// <summary>
    /// Runs each time the modal opens. Both lists are rebuilt before EnableTab, so the send-button
    /// and toggle checks see fresh data.
    /// </summary>
    private void OnMessagesPopupModalStarted()
    {
        contentMessage.gameObject.SetActive(true);
        contentPrizes.gameObject.SetActive(false);

        // EnableTab below sets the same content again.
        scrollRect.content = contentMessage;

        messagesListView.ShowMessages();
        messagesListView.ShowPrizes();

        EnableTab(MessagesTabs.MESSAGE);

        // The count is read after ShowMessages so analytics gets the rebuilt number.
        analytics.InboxOpenedEvent(messagesListView.NumOfMessages());

        if(animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }
        animator.SetTrigger("AnimationIn");
    }

    /// <summary>
    /// The eventId is not used; any concluded event rebuilds both lists.
    /// </summary>
    private void OnEventConcludedSignal(string eventId)
    {
        messagesListView.ShowMessages();
        messagesListView.ShowPrizes();
    }

    private void OnMessagesPopupAnimationInFinished()
    {

    }

    private void OnMessagesPopupAnimationOutFinished()
    {
        AppModalView modalView = gameObject.GetComponent<AppModalView>();
        modalView.Close();
    }

    public void SubscribeToBackButtonEvent() { }

    public void UnSubscribeFromBackButtonEvent() { }

    /// <summary>
    /// Back acts like the close button. Returning true reports the press as handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        CloseMassagePopup();
        return true;
    }
}
