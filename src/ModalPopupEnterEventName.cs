/*
 * Lets the player choose a display name and join an event. When its start signal arrives, it fills
 * the input with a random name made from configured prefixes and suffixes. On confirm, with a
 * network connection, it acts on the current event state: it registers the player for the first
 * available event, or it starts the current event. The popup's own modal is closed at the end of
 * every confirm, whatever the outcome.
 */
using UBER;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale;
using TabTale.Published;
public class ModalPopupEnterEventName : GameView
{
    [Inject]
    public EventEnterNamePopupAnimationOutFinished eventEnterNamePopupAnimationOutFinished { get; set; }

    [Inject]
    public EventEnterNamePopupModalStarted eventEnterNamePopupModalStarted { get; set; }

	[Inject]
	public GeneralParameterConfigModel generalParameters { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public EventSystemService eventSystemService { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public SocialStateModel socialStateModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public CurrentEventPopupModalStarted currentEventPopupModalStarted { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    public Animator animator;
    public InputField inputField;

    public Text title;
    public Text note;
    public Text confirmButtonLabel;

    /// <summary>
    /// The first entry of the available-events list read in Awake; Start sets it before the player
    /// can confirm.
    /// </summary>
    private EventConfigData _availableEventData;
    private List<EventConfigData> availableEventData = new List<EventConfigData> ();

    private void Translate()
    {
        title.text = GameLocalization.Get("enterEventNamePopupTitle");
        note.text = GameLocalization.Get("enterEventNamePopupNote");
        confirmButtonLabel.text =  GameLocalization.Get("enterEventNamePopupConfirmLabel");
    }

    override protected void Awake()
    {
        base.Awake();

        Translate();

        eventEnterNamePopupModalStarted.AddListener(OnEventEnterNamePopupModalStarted);

        // Read once in Awake, so events that become available later are not picked up by this
        // popup.
        availableEventData = eventSystemService.GetAvailableEvents();

    }

    override protected void Start()
    {
        base.Start();

        eventEnterNamePopupAnimationOutFinished.AddListener(OnEventEnterNamePopupAnimationOutFinished);
        _availableEventData = availableEventData[0];
    }

    override protected void AddListeners()
    {  }

    override protected void RemoveListeners()
    { }

    override protected void OnDestroy()
    {
        base.OnDestroy();
        eventEnterNamePopupAnimationOutFinished.RemoveListener(OnEventEnterNamePopupAnimationOutFinished);
        eventEnterNamePopupModalStarted.RemoveListener(OnEventEnterNamePopupModalStarted);
    }

    /// <summary>
    /// Triggers the out animation and then closes the modal in the same call, so the close does not
    /// wait for the animation.
    /// </summary>
    public void OnClickHandlerClose()
    {
        if (animator == null)
        {
            animator = base.gameObject.GetComponent<Animator>();
        }

        animator.SetTrigger("AnimationOut");
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        base.gameObject.GetComponent<AppModalView>().Close();
    }

    private void OnEventEnterNamePopupModalStarted()
    {
		// Both lists are comma-separated config strings; an empty setting splits into a single
		// empty entry, so that part of the name is blank.
		string[] prefixes = generalParameters.GetString("EventPlayerNameGeneratorPrefix", string.Empty).Split(new char[] { ',' });
		string[] suffixes = generalParameters.GetString("EventPlayerNameGeneratorSuffix", string.Empty).Split(new char[] { ',' });

		// Random.Range with ints excludes the upper bound, so the number always has three digits,
		// from 100 to 999; for example, prefix "Big", suffix "Cat" and 417 give "BigCat417".
		string name = prefixes[UnityEngine.Random.Range(0, prefixes.Length)] + suffixes[UnityEngine.Random.Range(0, suffixes.Length)] + UnityEngine.Random.Range(100, 1000);
		inputField.text = name;

		if(animator == null)
		{
			animator = base.gameObject.GetComponent<Animator>();
		}

        animator.SetTrigger("AnimationIn");
    }

    private void OnEventEnterNamePopupAnimationOutFinished()
    {
        UnityEngine.Debug.Log("OnEventEnterNamePopupAnimationOutFinished");
        base.gameObject.GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// Does nothing without a connection apart from closing this popup.
    /// </summary>
    public void OnClick()
    {
        var name = inputField.text;

        if (networkCheck.HasInternetConnection()) {

            switch (eventSystemService.CheckEventState()) {
                case EventDispatch.showAvailable:
                    
                    // A name that is empty, a single space, or 100 or more characters long is
                    // ignored, and the popup still closes below.
                    if (!string.IsNullOrEmpty(name) && name != " " && name.Length < 100) {
                        var eventId = _availableEventData.id;
                        socialStateModel.SetPlayerName(name);

                        // The name is saved before registration; the sign-up is logged, other
                        // modals are closed and the event starts only once registration completes.
                        eventSystemService.RegisterToEvent(eventId).Done(((EventStateData eventState) => {
                            analytics.EventSignUp(name, _availableEventData.id + "_" + _availableEventData.name);
                            modalityManager.CloseAllModals();
                            ModalPopupEventAvailableEvents.availableEvents.StartGameEvent();
                        }));
                    }
                    break;
                // The player is already in an event, so the name is not used and the current event
                // starts at once.
                case EventDispatch.showCurrent:
                    modalityManager.CloseAllModals();
                    ModalPopupEventAvailableEvents.availableEvents.StartGameEvent();
                    break;
                case EventDispatch.requestFailed:
                    break;
                default:
                    break;
            }
        }
        // This runs right after registration is requested, so the popup closes before the
        // asynchronous Done callback fires.
        base.gameObject.GetComponent<AppModalView>().Close();
    }
}
