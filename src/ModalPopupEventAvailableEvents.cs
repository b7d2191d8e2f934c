/*
 * Shows the popup for a scoring event. On its started signal it plays the in animation and fills
 * the title, description, the player's score and rank, and the prize tiers, using the current
 * event's config or, if the player has no current event, the first available event's config.
 * Closing only starts the out animation, and the view closes when the out-finished signal arrives.
 * FillEventData stores this instance in the static availableEvents, which the leaderboard popup
 * uses to call StartGameEvent, so that call needs this popup to have been filled first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupEventAvailableEvents : GameView
{
	/// <summary>
	/// Null until the first FillEventData; the leaderboard popup reaches StartGameEvent through it.
	/// </summary>
	public static ModalPopupEventAvailableEvents availableEvents = null;

	public int[] topPlaceTiers = {-1,-1,-1,-1,-1};
	private Animator animator;
	private EventConfigData eventData;

	public Text titleEnd;
	public Text titleTime;
	public Text leaderboardLabel;
	public Text goLabel;
	public EventTopPrizeElement[] tiers;
	public Text eventYourScore;
	public Text eventYourRank;
	public GameObject scoreTexts;
	public GameObject notSubscribedMessage;
	public Text[] topPlaceTiersText;
	public Text[] tierRewardsText;
	public GameObject[] tierRewardsImage;
	public Text[] tierRewardsText2;
	public GameObject[] tierRewardsImage2;
	public GameObject mysteryPremiumBoxImage;
	public GameObject softCurrencyImage;
	public Text titleOnImage;
	public Text descOnImage;

	[Inject] public EventAvailableEventsPopupAnimationOutFinished eventAvailableEventsPopupAnimationOutFinished{ get; set; }

	[Inject] public EventAvailableEventsPopupModalStarted eventAvailableEventsPopupModalStarted{ get; set; }

	[Inject] public SoundManager soundManager{ get; set; }

	[Inject] public IModalityManager modalityManager{ get; set; }

	[Inject] public EventLeaderboardPopupModalStarted eventLeaderboardPopupModalStarted{ get; set; }

	[Inject] public EnergySystemService energySystemService{ get; set; }

	[Inject] public MatchStateModel matchStateModel{ get; set; }

	[Inject] public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted{ get; set; }

	[Inject] public EventConfigModel eventConfigModel{ get; set; }

	[Inject] public EventStateModel eventStateModel{ get; set; }

	[Inject] public EventSystemService eventSystemService{get; set;}

	[Inject] public ItemServices itemServices{ get; set; }

	private List<EventStateData> Events { 
		get{
			return eventSystemService.GetCurrentEvents ();
		}
	}

	private List<EventConfigData> AvailableEvents {
		get{
			return eventSystemService.GetAvailableEvents ();
		}
	}

	private void Translate()
	{
		string endingTemplate = GameLocalization.Get ("availableEventPopupTopTemplateLabel");
		titleEnd.text = GameLocalization.Get ("availableEventPopupTitleEnd");
		titleTime.text = GameLocalization.Get ("eventEndTime");
		leaderboardLabel.text = GameLocalization.Get ("commonLeaderboardLabel");
		goLabel.text = GameLocalization.Get ("commonGoLabel");
    }

	protected override void Awake()
	{
		base.Awake ();
		Translate ();

		// Only the started listener is added here; the out-finished listener is added in
		// FillEventData on each opening, and both are removed in OnDestroy.
		eventAvailableEventsPopupModalStarted.AddListener (OnEventAvailableEventsPopupModalStarted);
	}
	
	protected override void Start () 
	{ 
		base.Start ();
	}

	protected override void AddListeners()
	{
	}
	
	protected override void RemoveListeners()
	{
	}
		
	protected override void OnDestroy()
	{
		base.OnDestroy ();

		eventAvailableEventsPopupAnimationOutFinished.RemoveListener (OnEventAvailableEventsPopupAnimationOutFinished);
		eventAvailableEventsPopupModalStarted.RemoveListener (OnEventAvailableEventsPopupModalStarted);
	}

	public void OnClickHandlerClose () {
		
		if(animator == null)
		{
			animator = base.gameObject.GetComponent<Animator>();
		}

		// This only starts the out animation; OnEventAvailableEventsPopupAnimationOutFinished
		// closes the modal later, when the out-finished signal fires.
		animator.SetTrigger ("AnimationOut");

		EventModeGlobalVars.isLevelEventMode = false;

		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
	}

	public void OnClickHandlerLeaderboardsButton () {

		// Adds the leaderboard as a masked modal, then dispatches its started signal, which
		// ModalPopupEventLeaderboard answers by loading the player's rank and neighbours.
		modalityManager.Add (new AppModalHandle ("GamePopups/EventLeaderboardPopup", IModalMaskType.Masked), true, true);

		eventLeaderboardPopupModalStarted.Dispatch ();
	}

	public void StartGameEvent()
	{
		// With no energy the out-of-lives popup opens, other modals stay open and event mode is
		// left unchanged.
		if (energySystemService.IsEnergyEmpty) 
		{
			modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true, true);
			
			outOfLivesPopupModalStarted.Dispatch ();
			
			return;
		}

		modalityManager.CloseAllModals ();

		EventModeGlobalVars.isLevelEventMode = true;

		// Needs at least one current event; its config gives the level range as strings, minimum
		// at index 0 and maximum at index 1, and int.Parse throws on non-numeric text.
		List<string> minMaxLevels = eventConfigModel.GetLevels (Events [0].id);

		int minLevel = int.Parse (minMaxLevels [0]);
		int maxLevel = int.Parse (minMaxLevels [1]);

		// Unity's integer Random.Range excludes the maximum, so a range of 10 and 20 picks a level
		// from 10 to 19.
		int pickedLevel =UnityEngine.Random.Range(minLevel,maxLevel);

		DevDebug.Log ("EVENT LVL PICKED :: "+pickedLevel);
		
		matchStateModel.StartMatchInLevel (pickedLevel.ToString ());
		
		LevelLoader.LoadLevel ();
	}

	private void OnEventAvailableEventsPopupModalStarted()
	{
		if (animator == null) {
			animator = gameObject.GetComponent<Animator> ();
		}

		animator.SetTrigger ("AnimationIn");

		FillEventData();
	}

	private void OnEventAvailableEventsPopupAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView> ().Close ();
	}

	/// <summary>
	/// The config comes from the first current event if there is one, otherwise from the first
	/// available event; First throws when the chosen list is empty.
	/// </summary>
	private void FillEventData()
	{
		availableEvents = this;

		if(eventSystemService.HaveCurrentEvents())
		{
			EventStateData data = eventSystemService.GetCurrentEvents().First();
			eventData =  eventConfigModel.GetConfig(data.id);
		}
		else
		{
			eventData = eventSystemService.GetAvailableEvents ().First();
		}

		if(eventData != null)
		{
			for (int i = 0; i < eventData.properties.Count; i++) {
				if(eventData.properties[i].id == "title")
				{
					titleOnImage.text = eventData.properties[i].value;
				}
				if(eventData.properties[i].id == "description")
				{
					descOnImage.text = eventData.properties[i].value;
				}
			}
		}
		else
		{
			DevDebug.LogError("Event data is null! For event, title and description in properties!");
		}

		// This listener must be registered after animator.SetTrigger("AnimationIn"), so that a previous popup's
		// closing animation does not close this popup as well.
		eventAvailableEventsPopupAnimationOutFinished.AddListener (OnEventAvailableEventsPopupAnimationOutFinished);
	
		// Prize list of the first available event, sorted ascending by value so that index 0 holds
		// the smallest value.
		List<EventPrizeData> allTopper = eventConfigModel.GetRankPrizes(AvailableEvents[0].id);
		allTopper.Sort((x, y) => 
		{
			if (x.value < y.value) return -1;
			if (x.value > y.value) return 1;	
			return 0;
		});
				
		// Score and rank appear only when the player is in a current event. The rank reads
		// Loading... until the asynchronous request completes, then shows group separators, for
		// example 12345 as 12,345 in an English culture.
		if (Events.Count > 0) {
			scoreTexts.SetActive (true);
			notSubscribedMessage.SetActive (false);
			eventYourScore.text = eventStateModel.GetEventScore (Events [0].id).ToString ();
			eventYourRank.text = "Loading...";
			eventSystemService.GetRankAndNeighbours (Events [0].id).Done((EventLeaderboardData leaderboard) =>
				{
					eventYourRank.text = string.Format ("{0:n0}", leaderboard.rank);
				});
		} else {
			scoreTexts.SetActive (false);
			notSubscribedMessage.SetActive (true);
		}		

		// The smallest-value prize gets no tier; its amount replaces the description set from the
		// properties, for example 5000 becomes 5,000 COINS.
		if (allTopper.Count > 0 ) {
			string formatted = string.Format ("{0:n0}", allTopper [0].prize.value);
			descOnImage.text = formatted + " COINS";
		}


		// Each remaining prize goes to the tier already set with its value; if there is none, it
		// goes to the first tier not yet set, which gets the value as its rank goal. For example,
		// if tiers 0 and 1 are set and tier 2 is not, a new value lands in tier 2.
		for (int i = 1; i < allTopper.Count ; i++)
		{
			int index = GetRankValueIndex(allTopper[i] .value);
			
			if (index < 0)
			{
				int hole = GetFreeTopPlaceIndex();				
				
				tiers[hole].SetRankGoal(allTopper[i].value);

				index = hole;
			}
						
			// An item prize fills the second reward slot only for the MysteryBoxPremium key, and
			// other item keys leave the tier's reward untouched. A currency prize fills the first
			// slot and shows the soft currency image.
			switch (allTopper[i].prize.type)
			{			
			case GameElementType.Item:
				if(allTopper[i].prize.key == "MysteryBoxPremium")
				{
					tiers[index].SetTierReward(false,allTopper[i].prize.value);
					tiers[index].SetTierRewardImage2(mysteryPremiumBoxImage);
				}
				
				break;
			case GameElementType.Currency:
				tiers[index].SetTierReward(true,allTopper[i].prize.value);
				tiers[index].SetTierRewardImage(softCurrencyImage);
				break;
			}
			
		}
	}
		
	private int GetRankValueIndex(int value)
	{
		for (int iTier = 0; iTier < tiers.Count(); ++iTier)
		{
			if (tiers[iTier].rankIsSet && tiers[iTier].rankValue == value)
				return iTier;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Logs an error and returns -1 when every tier is already set.
	/// </summary>
	private int GetFreeTopPlaceIndex()
	{
		for(int j=0 ; j < tiers.Count() ; j++)
		{
			if(!tiers[j].rankIsSet)
			{
				return j;
			}
		}
		Debug.LogError ("Something is wrong, no free top place index");
		return -1;
	}
	
	/// <summary>
	/// The index is offset by two, so index 2 writes topPlaceTiersText[0] and indices below 2 fall
	/// outside the array.
	/// </summary>
	private void SetRankGoal (int index , int rank)
	{
		string formattedRank = string.Format ("{0:n0}", rank);
		topPlaceTiersText[index-2].text = formattedRank;
	}

	private void SetRankPrizeText(int index , string txt)
	{		
		tierRewardsText [index-2].text = txt;
	}
	
	/// <summary>
	/// Same two-place offset as SetRankPrizeText, but the number is formatted with group separators
	/// first.
	/// </summary>
	private void SetRankPrizeNumber(int index , int points)
	{		
		string formattedPoints = string.Format ("{0:n0}", points);
		tierRewardsText [index - 2].text = formattedPoints;

	}
}
