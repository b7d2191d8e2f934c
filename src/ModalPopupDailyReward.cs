using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

//The daily reward popup:
public class ModalPopupDailyReward : GameView {

	//Difine variables:
	private Animator animator;							//Animator for the animation
	/// <summary>
	/// Seven tickets are expected, one per day. Indices 0–6 are used directly throughout.
	/// </summary>
	public DailyRewardTicket[] rewardGrid;				//List of the reward tickets
	private List<int> dayspass;							//List of days already collect
	private int presentday;								//The current day
	private GameElementData todayRewardForCollect;		//The current daily reward for collect
	private string dailyRewardConfigID = "dailyReward";	//The id for the current daily reward
	public GameObject doubleButton;						//Double up button gameObject
	public GameObject collectButton;					//Collect button gameObject
	public GameObject okButton;							//Ok button gameObject
	//All the texts for localization with UI text to change them:
	public Text bigTitle;
	public Text day1Text;
	public Text day2Text;
	public Text day3Text;
	public Text day4Text;
	public Text day5Text;
	public Text day6Text;
	public Text day7Text;
	public Text todayTextForDay1;
	public Text todayTextForDay2;
	public Text todayTextForDay3;
	public Text todayTextForDay4;
	public Text todayTextForDay5;
	public Text todayTextForDay6;
	public Text todayTextForDay7;
	public Text collectButtonText;
	public Text doubleupButtonText;
	private bool oneDayPassFromStart;

	/// <summary>
	/// This only grows. Each SetPanel call appends every configured reward again, so after
	/// reopening, entries past the first seven repeat earlier ones.
	/// </summary>
	private List<GameElementData> rewardsLocal = new List<GameElementData>(); //List of rewards for current re

	//Dependecy injections - Strange framework version less then 0.7 dont support new version of injections that allowing internal types,
	//So currently all the injections are public.

	[Inject]public NetworkCheck networkCheck { get; set; } //Check network connection
	[Inject]public RewardService rewardService { get; set; } //Reward service
	[Inject]public RewardStateModel rewardStateModel { get; set; } //Reward state model
	[Inject]public RewardedAdReadySignal rewardedAdReadySignal { get; set; } //Signal for rewarded ad is ready
	[Inject]public RewardedAdResultSignal rewardedAdResultSignal { get; set; } //Signal for rewarded ad finished watch
	[Inject]public DailyRewardModalStarted dailyRewardModalStarted { get; set; } //Signal for modal daily reward started
	[Inject]public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; } //Request rewarded ad from SDK
	[Inject]public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set; } //Signal for animation finished
	[Inject]public SoundManager soundManager { get; set; } //The sound manager
	[Inject]public DeltaDNAEventsService analytics {get; set;}


	protected override void Awake(){
		base.Awake ();

		//Change all the texts for the current language:
		day1Text.text = GameLocalization.Get("dailyRewardDay1");
		day2Text.text = GameLocalization.Get("dailyRewardDay2");
		day3Text.text = GameLocalization.Get("dailyRewardDay3");
		day4Text.text = GameLocalization.Get("dailyRewardDay4");
		day5Text.text = GameLocalization.Get("dailyRewardDay5");
		day6Text.text = GameLocalization.Get("dailyRewardDay6");
		day7Text.text = GameLocalization.Get("dailyRewardDay7");

		string today = GameLocalization.Get("dailyRewardToday");
		todayTextForDay1.text = today;
		todayTextForDay2.text = today;
		todayTextForDay3.text = today;
		todayTextForDay4.text = today;
		todayTextForDay5.text = today;
		todayTextForDay6.text = today;
		todayTextForDay7.text = today;

		bigTitle.text = GameLocalization.Get("dailyRewardBigTitle");
		collectButtonText.text = GameLocalization.Get("dailyRewardCollectButton");
		doubleupButtonText.text = GameLocalization.Get("dailyRewardDoubleUpButton");
	}

	protected override void Start (){
		base.Start ();
	}

	protected override void OnEnable(){
		base.OnEnable ();
		//Adding listeners to signals:
		rewardedAdReadySignal.AddListener (OnAdIsReady); //Inject the AdIsReady function from the signal
		dailyRewardModalStarted.AddListener(OnDailyRewardPopUpStarted);//When popup is on start
		dailyRewardAnimationOutFinished.AddListener(OnDailyRewardAnimationFinished); //When animation out is finished
	}

	protected override void OnDisable(){
		base.OnDisable ();
		//Removing listeners to signals:
		rewardedAdReadySignal.RemoveListener (OnAdIsReady);//Inject the AdIsReady function from the signal
		dailyRewardModalStarted.RemoveListener(OnDailyRewardPopUpStarted);//When popup is on start
		dailyRewardAnimationOutFinished.RemoveListener(OnDailyRewardAnimationFinished); //When animation out is finished
	}

	//When rewarded ad is ready change the state to interactable 
	private void OnAdIsReady(bool active){
		// The double button only becomes clickable when the ad SDK reports an ad ready.
		doubleButton.GetComponent<Button>().interactable = active;
	}

	//This function toggle between information mode and ore popup mode
	//Buttons in infroamtion mode are collect/double hide and ok button appear.
	private void InfoModeToggleButtons(bool infoMode = false){
		if (infoMode) {
			doubleButton.SetActive (false);
			collectButton.SetActive (false);
			okButton.SetActive (true); 
		} else {
			doubleButton.SetActive (true);
			collectButton.SetActive (true);
			okButton.SetActive (false);
		}
	}

	//Setting the popup according to the days
	private void SetPanel(){
		dayspass = rewardStateModel.GetRewardIndexHistory (dailyRewardConfigID); //Get the history of collect
		// Collected-day history length equals the zero-based index of today's ticket. For example,
		// 3 collected days means ticket 3, the fourth day.
		presentday = dayspass.Count; //The count of the list is the current day
		RestratTickets (); //Reset for each time that the popup is open
		GetAndSetRewardsTicket(); //Get from service and setting the ticket
		SetCollectedRewards (dayspass); //Setting the pass ticket
		SetPresentReward (dayspass); //Setting the first ticket that can open
	}

	//When the daily reward popup close button has been clicked
	public void OnClickHandlerClose(){
		BackAnimation();
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
	}

	//When the double up button hass been clicked
	public void OnClickHandlerDouble(){
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		if (!networkCheck.HasInternetConnection ()) {
			networkCheck.ShowNoConnectionPopup ();
			return;
		}
		// Past day seven, no grid slot matches presentday, so no ticket is marked.
		if (presentday <= 6) {
			rewardGrid [presentday].SetCollectedReward ();
		}
		// Subscribed per click and removed in the callback, so each ad result is handled once.
		// Repeated clicks before a result would add duplicate listeners.
		rewardedAdResultSignal.AddListener (CollectDoubleReward); //Inject the CollectDoubleReward function from the signal
		requestRewardedAdsSignal.Dispatch (todayRewardForCollect); //request rewarded ad with the relevant data
	}

	//When the collect button has been tapped
	public void OnClickHandlerCollect(){
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
		if (presentday <= 6) {
			rewardGrid[presentday].SetCollectedReward ();
		}

		//Analytics
		//reward info
		List<GameElementData> collectedRewards = rewardService.CollectReward(dailyRewardConfigID); //Collect the current reward
		//transactions info
		TransactionItemData transaction = new TransactionItemData(1,  dailyRewardConfigID, dailyRewardConfigID);
		TransactionItemData[] itemTransactions = new TransactionItemData[]{transaction};

		//virtual currencies
		VirtualCurrencyData softCurrency = new VirtualCurrencyData(collectedRewards[0].value, collectedRewards[0].key,"GRIND");
		VirtualCurrencyData[] virtualCurrencies = new VirtualCurrencyData[]{softCurrency};

		//rvs
		analytics.RewardCollectedEvent("DAILY REWARD", itemTransactions, virtualCurrencies, false);

		BackAnimation(); //Close the popup
	}

	//Callback when you come from the ad play
	private void CollectDoubleReward(bool watch, GameElementData reward){
		if (watch) {
			rewardService.CollectReward (dailyRewardConfigID); //Collect the current reward

			//Analytics
			//RV info
			analytics.RVWatchedEvent("DAILY REWARD DOUBLE VIDEO");

			//transactions info
			TransactionItemData transaction = new TransactionItemData(1,  dailyRewardConfigID, dailyRewardConfigID);
			TransactionItemData[] itemTransactions = new TransactionItemData[]{transaction};

			//virtual currencies
			VirtualCurrencyData softCurrency = new VirtualCurrencyData(reward.value, reward.key,"GRIND");
			VirtualCurrencyData[] virtualCurrencies = new VirtualCurrencyData[]{softCurrency};

			//rvs
			analytics.RewardCollectedEvent("DAILY REWARD", itemTransactions, virtualCurrencies, true);
		} 
		BackAnimation ();
		rewardedAdResultSignal.RemoveListener (CollectDoubleReward);//Inject the CollectDoubleReward function from the signal
	}

	//When the popup out animation is finished
	private void OnDailyRewardAnimationFinished() {
		gameObject.GetComponent<AppModalView>().Close();
	}

	//When popup start callback
	private void OnDailyRewardPopUpStarted(){
		if (animator == null) { 
			animator = gameObject.GetComponent<Animator> (); 
		}

		animator.SetTrigger ("AnimationIn"); //Set the trigger for animation in

		// PlayerPrefs stores this as a string. A value that isn't "true" or "false" makes
		// bool.Parse throw.
		oneDayPassFromStart = bool.Parse(PlayerPrefs.GetString ("oneDayPass", "false"));
		//Check: If the player never got the reward, and this is not the first time he watched ad, enable double up/collect buttons
		if(rewardService.EligbleForReward(dailyRewardConfigID) && oneDayPassFromStart){
			InfoModeToggleButtons (false);
		} else {
			InfoModeToggleButtons (true);
		}

		SetPanel ();
	}

	//For the back animation
	private void BackAnimation() {
		animator.SetTrigger ("AnimationOut");
	}

	//Congirut first view of tickets 
	private void RestratTickets(){
		foreach (DailyRewardTicket ticket in rewardGrid) {
			ticket.Reset ();
		}
	}

	//Get the reward for each index from the service config
	private void GetAndSetRewardsTicket(){
		List<RewardItemConfigData>  rewards = rewardService.RewardsList(dailyRewardConfigID);
		for (int i = 0; i < rewards.Count; i++) {
			SetTicketsState(i, rewards[i]);
		}
	}

	//Set the reward type for it index 
	private void SetTicketsState(int index, RewardItemConfigData element){
		// Each ticket uses only the first reward of its config entry. Currency keys other than
		// SOFT/HARD set nothing on the ticket.
		rewardsLocal.Add(element.rewards[0]); //Add to te local list of current rewards
		//Set soft or hard currency if the element is currency and has the relevant key:
		if (element.rewards [0].type == GameElementType.Currency) {
			if (element.rewards [0].key == "SOFT") {
				rewardGrid [index].SetCoinsReward (element.rewards [0].value);
			} else if (element.rewards [0].key == "HARD") {
				rewardGrid [index].SetCashReward (element.rewards [0].value);
			}
		}

		//Set item if the element is item
		if (element.rewards [0].type == GameElementType.Item) {
			rewardGrid [index].SetItemReward (element.rewards [0].value);
		}

		//Set collectible if the element is collectible
		if (element.rewards [0].type == GameElementType.State) {
			rewardGrid [index].SetCollectibleReward (element.rewards [0].value);
		}
	}

	//Setting the canceled tickets
	private void SetCollectedRewards(List<int> days){
		//If the list of days is 0 it means that we have no collct reward
		if (days.Count <= 7) { 
			if (days.Count != 0) { //If the days count is bigger then 0 it means the we have days pass
				for (int i = 0; i < days.Count; i++) {
					rewardGrid [i].SetCollectedReward ();
				}
			}
		} else { //If the count is bigger then 7, that means that the player has taken all the rewards
			for (int i = 0; i < rewardGrid.Length; i++) {
				rewardGrid [i].SetCollectedReward ();
			}
		}
	}
		
	//Only for the first time
	private void SetPresentReward(List<int> days){
		//If the days is next rewards:
		if (days.Count < 7) {
			//If the player is eligble for reward
			if (rewardService.EligbleForReward (dailyRewardConfigID)) {
				rewardGrid [days.Count].SetToDayReward ();
				todayRewardForCollect = rewardsLocal [days.Count];
			} else { //If the player is not eligble for reward yet and want to see what coming next
				rewardGrid [days.Count].SetNextDayReward ();
				todayRewardForCollect = rewardsLocal [days.Count];
			}
		} else { //If the player all the next rewards and accepted them all change the animation for 7-day reward;
			rewardGrid [6].SetToDayReward ();
			todayRewardForCollect = rewardsLocal [6];
		}
	}
}
