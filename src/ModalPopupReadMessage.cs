/*
 * Shows the end-of-event message and pays out the player's rank reward. When the start signal
 * arrives with an event id, it plays the in-animation, sorts the event's rank prizes by threshold
 * and asks for the player's leaderboard rank. When that answer arrives, it picks coin and
 * premium-box amounts, adds them to the currency and inventory models and shows the matching
 * reward rows. It then sends a reward-collected analytics event, marks the event concluded and
 * dispatches the currency change. Closing dispatches the open-box signal if any premium boxes are
 * held, then plays the out-animation, and the out-finished signal closes the modal.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalPopupReadMessage : GameView
{

	private Animator animator;

	public Text messageText;
	public Text rewardCoinText;
	public Text rewardBoxText;

	public GameObject coinReward;
	public GameObject boxReward;

	private System.Collections.Generic.List<EventConfigData> availableEventData;
	private EventConfigData _availableEventData;

	[Inject]
	public ReadMessagePopupAnimationOutFinished	readMessagePopupAnimationOutFinished { get;set; }
	[Inject]
	public ReadMessagePopupModalStarted readMessagePopupModalStarted { get;set; }
	[Inject]
	public SoundManager	soundManager { get; set; }

	[Inject]
	public EventSystemService eventSystemService{ get; set;}
	[Inject]
	public EventConfigModel eventConfigModel {	get; set; }
	[Inject]
	public CurrencyStateModel currencyStateModel {	get; set; }
	[Inject]
	public EventStateModel eventStateModel {	get; set; }
	[Inject]
	public CurrencyStateChanged	currencyStateChanged { get;	set; }
	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }
	[Inject]
	public OpenMysteryBoxSignal	openMysteryBoxSignal { get;	set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }
	[Inject]
	public ItemServices	itemServices { get;	set; }

	[Inject]
	public DeltaDNAEventsService analytics{ get; set;}

	protected override void Awake ()
	{
		base.Awake ();
		this.readMessagePopupModalStarted.AddListener (OnReadMessagePopupModalStarted);
	}

	protected override void Start ()
	{
		base.Start ();
		this.readMessagePopupAnimationOutFinished.AddListener(OnReadMessagePopupAnimationOutFinished);
	}

	protected override void AddListeners ()
	{
		base.AddListeners ();
	}

	protected override void RemoveListeners ()
	{
		base.RemoveListeners ();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		this.readMessagePopupAnimationOutFinished.RemoveListener(OnReadMessagePopupAnimationOutFinished);
		this.readMessagePopupModalStarted.RemoveListener (OnReadMessagePopupModalStarted);
	}

	public void OnClickHandlerClose()
	{
		CheckPremiumBoxes ();

		// Needs the animator fetched when the popup started.
		this.animator.SetTrigger ("AnimationOut");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
	}

	private void OnReadMessagePopupModalStarted(string eventId)
	{
		if (this.animator == null)
			this.animator = gameObject.GetComponent<Animator> ();

		animator.SetTrigger ("AnimationIn");
		// Only the first available event is kept, and it names the analytics event; it is not
		// compared with eventId.
		availableEventData = eventSystemService.GetAvailableEvents ();
		if (availableEventData.Count > 0)
			_availableEventData = availableEventData [0];

		string eventName = eventConfigModel.GetName (eventId);
		var rewards = eventConfigModel.GetRankPrizes (eventId);
		// Ascending by value, the rank threshold, so rewards[0] covers the best ranks; for example
		// values 1, 3, 3, 10.
		rewards.Sort ((EventPrizeData x, EventPrizeData y) =>
			{
				if (x.value < y.value) return -1;
				if (x.value > y.value) return 1;
				return 0;
			});

		messageText.text = "The \"" + eventName + "\" has ended!";

		int rewardSoft = 0;
		int rewardPremiumBox = 0;

		// These placeholders stay until the leaderboard request completes.
		rewardCoinText.text = "Loading...";
		rewardBoxText.text = "Loading...";

		eventSystemService.GetRankAndNeighbours (eventId).Done ( leaderboard => 
			{
				int myRank = leaderboard.rank;
				// A rank at or above the first threshold takes that prize's value as coins,
				// without checking the prize type.
				if (myRank <= rewards[0].value)
				{
					rewardSoft = rewards[0].prize.value;
				}
				else
				{
					// Every entry is tested, not just the first match: with thresholds 1, 3, 3,
					// 10, a rank of 2 matches both entries at 3, so one can give coins and the
					// other premium boxes.
					for (int i=1; i<rewards.Count; i++)
					{
						if (isBetweenRanks(myRank, rewards, i))
						{
							if (rewards[i].prize.type == GameElementType.Currency)
							{
								rewardSoft = rewards[i].prize.value;
							}
							if (rewards[i].prize.type == GameElementType.Item &&
								rewards[i].prize.key == "MysteryBoxPremium")
							{
								rewardPremiumBox = rewards[i].prize.value;
							}
						}
					}
				}

				TransactionItemData item = null;
				VirtualCurrencyData virtualCurrency = null;

				if (rewardSoft > 0)
				{
					coinReward.SetActive(true);
					rewardCoinText.text = "x"+rewardSoft;
					currencyStateModel.IncreaseCurrency(Currency.SOFT, rewardSoft);
					virtualCurrency = new VirtualCurrencyData(rewardSoft, Currency.SOFT.ToString(), "GRIND");
				}
				else
				{
					coinReward.SetActive(false);
				}

				if (rewardPremiumBox > 0)
				{
					boxReward.SetActive(true);
					rewardBoxText.text = "x"+rewardPremiumBox;
					inventoryStateModel.IncreaseQuantity("MysteryBoxPremium", rewardPremiumBox);
					item = new TransactionItemData(rewardPremiumBox, "eventReward", "eventReward");
				}
				else
				{
					boxReward.SetActive(false);
				}

				// Empty arrays stand in when a reward type is zero, so the analytics call always
				// gets both arrays.
				TransactionItemData[] itemData = new TransactionItemData[0];
				if (item != null)
					itemData = new TransactionItemData[] { item };
				VirtualCurrencyData[] currencyData = new VirtualCurrencyData[0];
				if (virtualCurrency != null)
					currencyData = new VirtualCurrencyData[] { virtualCurrency };
				// Sent only when the list read at start had an event, because _availableEventData
				// is unset otherwise.
				if (availableEventData.Count > 0)
				{
					analytics.RewardCollectedEvent(
						_availableEventData.id+"_"+_availableEventData.name,
						itemData,
						currencyData,
						false);
				}

				// Runs inside the callback, so the event is concluded and the currency change
				// dispatched only once the rank is known.
				eventStateModel.SetConcluded(eventId);

				currencyStateChanged.Dispatch();
			});
	}

	/// <summary>
	/// True when the rank lies above the previous threshold and at or below the current one. A
	/// duplicate threshold looks one step further back: with values 1, 3, 3, 10 at index 2,
	/// previous becomes 1, so ranks 2 and 3 match index 2 as well as index 1. At index 1 no step
	/// back is taken.
	/// </summary>
	private bool isBetweenRanks(int playerRank, System.Collections.Generic.List<EventPrizeData> rankPrizes, int index)
	{
		int current = rankPrizes[index].value;
		int previous = rankPrizes[index-1].value;
		if (previous == current && index > 1)
			previous = rankPrizes[index-2].value;
		return (playerRank <= current) && (playerRank > previous);
	}

	public void OnReadMessagePopupAnimationOutFinished()
	{
		this.gameObject.GetComponent<AppModalView> ().Close ();
	}

	private void CheckPremiumBoxes()
	{
		// Dispatches the open signal with the premium box config only when the player holds at
		// least one.
		ItemConfigData	item		= itemConfigModel.GetItem ("MysteryBoxPremium");
		int				quantity	= itemServices.GetQuantityForItem ("MysteryBoxPremium");
		if (quantity > 0)
		{
			openMysteryBoxSignal.Dispatch (item);
		}
	}
}
