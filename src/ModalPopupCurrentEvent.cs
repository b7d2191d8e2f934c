using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;
using Firebase.Analytics;
using TabTale;
using TabTale.Internationalization;
using TMPro;
using UnityEngine.UI;


public class ModalPopupCurrentEvent : BaseModalView, IBackButtonListener {

	//UI Fields
	public RawImage bannerImage;
	public Text eventCounter;

	//Goal & Prizes
	public Text nextGoalText;
	public GameObject pointsBubble;
	public Text nextGoalPointsNumberText;
	/// <summary>
	/// Hidden in the inspector, so the values in this initializer are the ones used. There are
	/// seven entries, one per bubble slot.
	/// </summary>
	[HideInInspector] public float[] bubblePositions = new float[] { -290f, -190f, -55f, 70f, 210f, 340f, 430f }; // x position for each bubble above a bar - remember that pivot points for the rect go in the middle, so they are half of the rect width
	public GameObject[] barArrows;
	public GameObject[] objectiveWonGfx;
	public Text[] pointsGoalTextNotWon;
	public Text[] pointsGoalTextWon;
	public Text[] prizeTextNotWon;
	public Text[] prizeTextWon;
	public GameObject[] prizeIcon;

	//Rewards
	public GameObject winnersPrizeImage;
	public Text winnersPrizeText;
	public Text prizesYourRank;
	public Text[] topPlaceTiersText;
	public Text[] tierRewardsText;
	public GameObject[] tierRewardsImage;

	public Image  costume1, costume2, costume3;
	public Text costume1multiplier, costume2multiplier, costume3multiplier;

	public GameObject mysteryBoxImage;
	public GameObject mysteryPremiumBoxImage;
	public GameObject summonTomImage;
	public GameObject softCurrencyImage;
	public GameObject winnerCoinsImage;


	// ACCOUNTING :

	[Inject]
	public CurrentEventPopupModalStarted currentEventPopupModalStarted {get;set;}
	
	[Inject]
	public EventSystemService eventSystemService { get; set; }

	[Inject]
	public NetworkCheck networkCheck { get; set; }

	[Inject]
	public RemoteImageService remoteImageService { get; set; }

	[Inject]
	public ServerTime serverTime { get; set; }

	[Inject]
	public EventConfigModel eventConfigModel  { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public LevelConfigModel levelConfigModel { get; set; }

	[Inject]
	public MatchStateModel matchStateModel { get; set; }

	[Inject]
	public EnergySystemService energySystemService { get; set; }

	[Inject]
	public IModalityManager modalityManager {	get; set;  }

	[Inject]
	public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }

	[Inject]
	public EventLeaderboardPopupModalStarted eventLeaderboardPopupModalStarted { get; set; }



	/// <summary>
	/// Re-queried from the service on every access. Most callers index [0] without a check and
	/// throw when no event is running; only Update guards against an empty list.
	/// </summary>
	private List<EventStateData> Events
	{
		get { return eventSystemService.GetCurrentEvents(); }
	}

	protected override void Awake()
	{
		base.Awake();
		currentEventPopupModalStarted.AddListener(OnCurrentEventPopupModalStarted);
	}

	protected override void Start()
	{
		base.Start();
		itemServices.Init();

		// Only the first event's first asset is used for the banner. If it has none, the banner
		// keeps its default texture.
		List<AssetData> assets = eventConfigModel.GetAssets(Events[0].id);
		if (assets.Count == 0)
		{
			logger.LogError (Tag, 
				string.Format("{0} {1} {2}",
					"Event with id",
					Events[0].id,
					"has no assets defined"));
			return;
		}
		StartCoroutine(SetBanner(assets[0], bannerImage));
	}

	public void OnDestroy()
	{
		currentEventPopupModalStarted.RemoveListener(OnCurrentEventPopupModalStarted);
	}

	public void SubscribeToBackButtonEvent(){
	}

	public void UnSubscribeFromBackButtonEvent(){
	}

	public bool HandleBackButtonPress(){
		EventModeGlobalVars.isLevelEventMode = false;
		gameObject.GetComponent<AppModalView>().Close();
		return true;
	}

	/// <summary>
	/// The banner is applied only when the download yields a texture. A failed load leaves the
	/// previous image in place.
	/// </summary>
	private IEnumerator SetBanner(AssetData asset, RawImage targetImage)
	{
		WWW www = remoteImageService.LoadRemoteImage(asset);

		yield return www;

		Texture2D tex = www.texture;
		if (tex != null)
		{
			Rect rec = new Rect(0, 0, tex.width, tex.height);
			targetImage.texture = tex;
		}

	}

	/// <summary>
	/// Refreshes the countdown every frame. Over a day it reads like "3 Days", otherwise as
	/// hours:minutes:seconds.
	/// </summary>
	private void Update()
	{
		if (Events != null && Events.Count > 0)
		{
			eventCounter.text = eventSystemService.TimeUntilEventEndsFormatted(
			  Events[0].id,
			  "{0} Days",
			  "{0:0}:{1:00}:{2:00}");
		}
	}

	public void OnCurrentEventPopupModalStarted()
	{
		var ranksList = eventConfigModel.GetRankPrizes(Events[0].id);

		// Orders ascending by rank value, so index 0 is the top place. That slot gets the coin
		// "winner" prize, and indices 1–5 fill the tier rows.
		ranksList.Sort ((EventPrizeData x, EventPrizeData y) => {
			if (x.value < y.value) return -1;
			if (x.value > y.value) return 1;

			return 0;
		});

		// The rank arrives asynchronously. The placeholder stays if the request never completes.
		prizesYourRank.text = "Loading...";
		eventSystemService.GetRankAndNeighbours(Events[0].id).Done(leaderboard =>
		{
			prizesYourRank.text = string.Format("{0:n0}", leaderboard.rank);
		});

		if (ranksList.Count > 0)
		{
			string winPrize = string.Format("{0:n0}", ranksList[0].prize.value);
			winnersPrizeText.text = winPrize + " COINS";
			itemServices.SetImageDuplicateOnItemHolder (winnersPrizeImage, winnerCoinsImage, 1f);
		}

		// Rank index i goes to tier UI slot i-1, because SetRankGoal/SetRankPrize* subtract 2 from
		// index+1. For example, ranksList[1] lands in topPlaceTiersText[0]. A list shorter than 6
		// leaves the later tiers untouched.
		for (int index = 1; index < 6; index++)
		{
			if (ranksList.Count > index)
			{
				SetRankGoal((index + 1),ranksList[index].value);

				switch (ranksList[index].prize.type)
				{
					case GameElementType.Item:
						// Item prizes with keys other than these two leave the tier text and image
						// unchanged.
						if (ranksList[index].prize.key == "MysteryBox")
						{
							SetRankPrizeText((index + 1), "Lunch Box");
							itemServices.SetImageDuplicateOnItemHolder(tierRewardsImage[index - 1], mysteryBoxImage, 0.7f);
						}
						if (ranksList[index].prize.key == "SummonTom")
						{
							SetRankPrizeNumber((index + 1), ranksList[index].prize.value);
							itemServices.SetImageDuplicateOnItemHolder(tierRewardsImage[index - 1], summonTomImage, 0.7f);
						}

						break;

					case GameElementType.Currency:
						SetRankPrizeNumber((index + 1), ranksList[index].prize.value);
						itemServices.SetImageDuplicateOnItemHolder(tierRewardsImage[index - 1], softCurrencyImage, 0.7f);
						break;
				}
			}

		}
	}

	//When the main close button has been clicked
	public void OnClickHandlerClose()
	{
		// Clears the event-mode flag so that closing without playing doesn't leave a level marked
		// as an event level.
		EventModeGlobalVars.isLevelEventMode = false;
		gameObject.GetComponent<AppModalView>().Close();
	}

	#region Unlocking

	/// <summary>
	/// Activates the first unlockedGoals bars (capped at six). For example, 2 lights bars 0 and 1
	/// and hides 2–5.
	/// </summary>
	public void UnlockBarsAndArrows(int unlockedGoals)
	{
		for (int i = 0; i < 6; i++)
		{
			if (unlockedGoals > i)
			{
				barArrows[i].SetActive(true);
				objectiveWonGfx[i].SetActive (true);
			}
			else
			{
				barArrows[i].SetActive(false);
				objectiveWonGfx[i].SetActive (false);
			}
		}
	}


	/// <summary>
	/// Set the points goal text of the bar at the given index (1 - 6)
	/// </summary>
	/// <param name="index"> 6-1 starting from the leftmost bar. When the bar is won it must be 7-index </param>
	/// <param name="points"> Points goal to be set on the bar </param>
	private void SetPointsGoal(int index, int points)
	{
		string pointsText = string.Format("{0:n0}",points);
		pointsGoalTextNotWon[index - 1].text = pointsText;
		pointsGoalTextWon [index - 1].text = pointsText;
	}

	/// <summary>
	/// Set the prize text of the bar at the given index (1 - 6)
	/// </summary>
	/// <param name="index"> 6-1 starting from the leftmost bar. When the bar is won it must be 7-index </param>
	/// <param name="txt"> Prize to be set on the bar </param>
	private void SetPrizeText(int index, string txt)
	{
		prizeTextNotWon[index - 1].text = txt;
		prizeTextWon[index - 1].text = txt;
	}

	/// <summary>
	/// Overload to SetPrizeText to show a formatted number instead of text
	/// </summary>
	/// <param name="index"> 6-1 starting from the leftmost bar. When the bar is won it must be 7-index </param>
	/// <param name="points"> Prize to be set on the bar </param>
	private void SetPrizeNumber(int index, int points)
	{
		string pointsText = string.Format("{0:n0}",points);
		prizeTextNotWon[index - 1].text = pointsText;
		prizeTextWon [index - 1].text = pointsText;
	}

	/// <summary>
	/// Set the points goal text of the bar at the given index (1 - 6).
	/// Specific to rank goals
	/// </summary>
	/// <param name="index"> 6-1 starting from the leftmost bar. When the bar is won it must be 7-index </param>
	/// <param name="rank"> Rank Goal to be set on the bar </param>
	private void SetRankGoal(int index, int rank)
	{
		string rantText = string.Format("{0:n0}",rank);
		// Rank slots start at index 2, so the arrays are offset by 2 rather than 1.
		topPlaceTiersText[index - 2].text = rantText;
	}

	/// <summary>
	/// Set the prize text of the bar at the given index (1 - 6).
	/// Specific to rank prizes
	/// </summary>
	/// <param name="index"> 6-1 starting from the leftmost bar. When the bar is won it must be 7-index </param>
	/// <param name="txt"> Prize to be set on the bar </param>
	private void SetRankPrizeText(int index, string txt)
	{
		tierRewardsText[index - 2].text = txt;
	}

	/// <summary>
	/// Overload of SetRankPrizeText for numeric values
	/// </summary>
	private void SetRankPrizeNumber(int index, int points)
	{
		string pointsText = string.Format("{0:n0}",points);
		tierRewardsText[index - 2].text = pointsText;
	}

	#endregion

	#region Neighbours

	//When leaderboards button is clicked
	public void OnClickHandlerLeaderboardsButton()
	{		
		modalityManager.Add(new AppModalHandle("GamePopups/EventLeaderboardPopup", IModalMaskType.Masked), true, false);

		eventLeaderboardPopupModalStarted.Dispatch();
	}

	#endregion

	// When player clicks on GetCostume Now button
	public void OnClickHandlerGetCostumeNow()
	{
	}

	//When Go button has been tapped
	public void OnClickHandlerGoButton()
	{
		// With no energy left, the out-of-lives popup opens and this popup stays open.
		if (energySystemService.IsEnergyEmpty)
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true, false);

			outOfLivesPopupModalStarted.Dispatch();
		}
		else
		{
			// This is how we signal that we're starting an event mode level.
			// current event popups etc use this same flag to trigger "exit event level" logic when player closes them.
			EventModeGlobalVars.isLevelEventMode = true;
			gameObject.GetComponent<AppModalView>().Close();
			// The config is expected to hold at least two numeric strings, [lower, upper].
			// int.Parse throws on anything else.
			List<string> eventLevelRange = eventConfigModel.GetLevels(Events[0].id);

			int lowerLimit = int.Parse(eventLevelRange[0]);
			int topLimit = int.Parse(eventLevelRange[1]);

			// The integer Random.Range excludes the upper bound. A range of "10","20" yields
			// levels 10–19, and equal bounds always give the lower value.
			int randomIndex = UnityEngine.Random.Range(lowerLimit, topLimit);

			DevDebug.Log("EVENT LVL PICKED :: " + randomIndex);
			matchStateModel.StartMatchInLevel(randomIndex.ToString());

			LevelLoader.LoadLevel();
		}
	}
}
