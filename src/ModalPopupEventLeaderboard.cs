/*
 * Shows an event leaderboard. The started signal and the Me button load the player's rank and
 * neighbours, and the Top button loads the top of the board. Each load clears the list, then
 * builds one prefab row per returned player in rank order and highlights the player's own row. The
 * Go button checks connectivity and the event state, registers for the first available event when
 * needed, and starts an event level through ModalPopupEventAvailableEvents.availableEvents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupEventLeaderboard : BaseModalView, IBackButtonListener
{
	[Inject] public EventLeaderboardPopupModalStarted eventLeaderboardPopupModalStarted{ get; set; }
	
	[Inject] public EventSystemService eventSystemService{ get; set; }

	[Inject] public DeltaDNAEventsService ddnaEventsService{ get; set; }

	[Inject] public NetworkCheck networkCheck{ get; set; }
	
	[Inject] public ISocialNetworkService socialNetwork{ get; set; }

	[Inject] public IModalityManager modalityManager{ get; set; }

	[Inject] public EventEnterNamePopupModalStarted eventEnterNamePopupModalStarted{ get; set; }

	[Inject] public EventNotConnectedPopupModalStarted eventNotConnectedPopupModalStarted{ get; set; }

	private List<LeaderboardPlayerData> playersData = new List<LeaderboardPlayerData>();
	/// <summary>
	/// Rows of the last loaded board in rank order, cleared and refilled by ProcessLeaderboardData;
	/// 30 is only the starting capacity.
	/// </summary>
	private List<EventLeaderboardItem> meAndEventPlayersItems = new List<EventLeaderboardItem>(30);

	protected EventConfigData eventDataExe;
	private List<EventConfigData> availableEventData;

	EventConfigData _availableEventData;

	public Text totalPlayers;	
	public Text title;
	public Text meLabel;	
	public Text goButtonLabel;
	public Text energyFullText;
	public GameObject parent;
	public GameObject prefab;

	private List<EventStateData> Events {
		get{
			return eventSystemService.GetCurrentEvents ();
		}
	}

	/// <summary>
	/// Empty when the player is in no current event, and ShowLeaderboard then shows nothing.
	/// </summary>
	private string CurrentEventId{
		get{
			string eventId = string.Empty;

			if(Events.Count == 0)
				eventId = string.Empty;
			else
				eventId = Events [0].id;

			return eventId;
		}
	}

	public void SubscribeToBackButtonEvent ()
	{
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
	}
	
	public bool HandleBackButtonPress()
	{
		gameObject.GetComponent<AppModalView> ().Close ();

		return true;
	}

	private void Translate()
	{
		totalPlayers.text = GameLocalization.Get ("leaderboardTotalPlayers");
		title.text = GameLocalization.Get ("commonLeaderboardLabel");
		meLabel.text = GameLocalization.Get ("commonMeLabel");
		goButtonLabel.text = GameLocalization.Get ("commonGoLabel");
		energyFullText.text = GameLocalization.Get ("mapEnergyFull");
	}

	protected override void Start() 
	{
		base.Start ();
	
		Translate ();

		// Read once at Start, so GoEvent registers to the first available event as it was then;
		// null when none is available.
		eventDataExe =  eventSystemService.GetAvailableEvents ().FirstOrDefault();
	}
	
	protected override void AddListeners()
	{
		base.AddListeners ();

		eventLeaderboardPopupModalStarted.AddListener (OnEventLeaderboardPopupModalStarted);
	}
	
	protected override void RemoveListeners()
	{
		base.RemoveListeners ();

		eventLeaderboardPopupModalStarted.RemoveListener (OnEventLeaderboardPopupModalStarted);
	}

	/// <summary>
	/// Rows are destroyed at once, but new ones are built only when the asynchronous request
	/// completes and reaches ProcessLeaderboardData.
	/// </summary>
	private void ShowLeaderboard(bool top)
	{
		availableEventData = eventSystemService.GetAvailableEvents ();
		_availableEventData = availableEventData.FirstOrDefault ();

		int childCount = parent.transform.childCount;
		
		for (int i = childCount -1 ; i >= 0 ; i-- )
		{
			Transform child = parent.transform.GetChild(i);
			
			Destroy(child.gameObject);
		}

		// Returning here also skips the analytics event below.
		if (CurrentEventId.Equals(string.Empty)) {    
			return;
		} else {
			
			if(top){
				eventSystemService.GetTopLeaderboard (CurrentEventId).Done((EventLeaderboardData leaderboardData) => 
				{
					                   
					ProcessLeaderboardData(leaderboardData);
				});		
			}else{
				eventSystemService.GetRankAndNeighbours(CurrentEventId ).Done((EventLeaderboardData leaderboardData) => 
				{
				
					ProcessLeaderboardData(leaderboardData);
					
					
				});		
			
			}
			
		}

		// Sent when the request starts, before any data arrives, using the first available event's
		// id and name joined by an underscore.
		if (_availableEventData != null)
			ddnaEventsService.LeaderboardEvent (_availableEventData.id+"_"+_availableEventData.name);

	}


	/// <summary>
	/// Waits two frames (each yield return 0 resumes on the next frame) before stopping scroll
	/// movement and reading sizes. When the player's row is known and the viewport is shorter than
	/// 148 times the row count, it offsets the list from meIndex and clamps the result between
	/// minpos and maxpos. Example: viewport 600, list height 1480, ten rows, meIndex 5 gives minpos
	/// -740 and maxpos 140, and position -740 + 740 + 71 - 300 = -229.
	/// </summary>
	private IEnumerator waitForListToPopulate(int meIndex)
	{
		yield return 0;
		yield return 0;
		
		parent.transform.parent.parent.GetComponent<ScrollRect>().StopMovement();
		if(meIndex>-1)
		{

			float screenSize = parent.transform.parent.GetComponent<RectTransform>().rect.height;

			float listHeight = parent.GetComponent<RectTransform>().rect.height;
			
			if (screenSize < meAndEventPlayersItems.Count * 148)
			{
				float minpos = - listHeight/2;
				float maxpos = (-2*screenSize + listHeight)/2;
				float myPosition = meIndex*148;
				
				float position= minpos + myPosition + 71 - (screenSize/2);
				
				if (position < minpos)
					position = minpos;
				
				if (position > maxpos)
					position = maxpos;
				
				parent.transform.localPosition = new Vector3(parent.transform.localPosition.x , position , parent.transform.localPosition.z);
			}
		}
	}

	/// <summary>
	/// The player's row is the entry whose rank equals leaderboard.rank, so if several entries
	/// share that rank, the last in sorted order wins; if none matches, meId stays -1.
	/// </summary>
	private void ProcessLeaderboardData(EventLeaderboardData leaderboard)
	{
		playersData.Clear();
		long meId = -1;

		for (int i = 0; i < leaderboard.leaderboardData.Count; i++)
		{
			playersData.Add (leaderboard.leaderboardData [i].Clone () as LeaderboardPlayerData);
		}

		meAndEventPlayersItems.Clear();

		playersData.Sort((x, y) => 
		                 {
			if (x.rank < y.rank) return -1;
			if (x.rank > y.rank) return 1;	
			return 0;
		});

		for (int i = 0; i < playersData.Count; i++)
		{
			if(leaderboard.rank == playersData[i].rank)
				meId = playersData[i].playerId;

			string  id = playersData [i].playerId.ToString ();
			string rank = string.Format ("{0:n0}", playersData [i].rank);
			string name = playersData [i].playerName;
			int s = playersData [i].score;
			string score = string.Format ("{0:n0}", s);

			EventLeaderboardItem meAndEventPlayersItem = GetLeaderboardElement ();
			meAndEventPlayersItem.rank.text = rank;
			meAndEventPlayersItem.name.text = name;
			meAndEventPlayersItem.score.text = score;
			meAndEventPlayersItem.scoreNumber = s;
			meAndEventPlayersItem.ID = id;
			
			meAndEventPlayersItems.Add (meAndEventPlayersItem);
		}

		int myIndex = -1;

		// Even positions get the light blue background, and the player's row is then recolored
		// orange over it. Each row is reparented under parent with its rotation, z and scale
		// reset, and put last so that sibling order follows rank order.
		for (int i = 0; i < meAndEventPlayersItems.Count; i++)
		{
			EventLeaderboardItem item = meAndEventPlayersItems[i];
			if(item.rank.text!=string.Empty)
				if(i%2 == 0)
					item.background.color =new Color32(204,243,255,255);
			
			if(meId.ToString()== item.ID)
			{
				myIndex = i;
				item.background.color = new Color32(255,192,0,255);
			}
			
			
			item.transform.SetParent (parent.transform);
			item.transform.localEulerAngles = new Vector3 (0, 0, 0);
			item.transform.localPosition = new Vector3 (item.transform.localPosition.x, item.transform.localPosition.y, 0);
			item.transform.localScale = new Vector3 (1, 1, 1);
			
			item.transform.SetAsLastSibling();
			
		}
	}	

	private EventLeaderboardItem GetLeaderboardElement()
	{
		GameObject item = Instantiate(prefab);
	
		return item.GetComponent<EventLeaderboardItem>();
	}

	public void OnEventLeaderboardPopupModalStarted()
	{
		ShowLeaderboard (false);
	}

	public void OnClickHandlerBack()
	{
		gameObject.GetComponent<AppModalView> ().Close ();
	}

	public void OnClickHandlerMe()
	{
		ShowLeaderboard (false);
	}

	public void OnClickHandlerTop()
	{
		ShowLeaderboard (true);
	}

	/// <summary>
	/// A failed state request does nothing. Both start paths call StartGameEvent on
	/// ModalPopupEventAvailableEvents.availableEvents, which is null until that popup has been
	/// filled.
	/// </summary>
	public void OnClickHandlerGoEvent()
	{
		if (networkCheck.HasInternetConnection()) {
			switch (eventSystemService.CheckEventState ()) {
			case EventDispatch.showAvailable:

				// Registration uses eventDataExe as read at Start; a player who is not logged in
				// is sent to the enter-name popup instead.
				if(socialNetwork.IsInitialized && socialNetwork.IsLoggedIn)
				{
					string eventId = eventDataExe.id;

					eventSystemService.RegisterToEvent (eventId)
						.Done((EventStateData eventState) => {
						
						modalityManager.CloseAllModals();

						ModalPopupEventAvailableEvents.availableEvents.StartGameEvent();
							});	
					
				}
				else
				{
					modalityManager.Add (new AppModalHandle ("GamePopups/EnterEventNamePopup"), true, true);
					eventEnterNamePopupModalStarted.Dispatch ();
				}
				break;
			case EventDispatch.showCurrent:
				modalityManager.CloseAllModals();
				ModalPopupEventAvailableEvents.availableEvents.StartGameEvent();
				break;
			case EventDispatch.requestFailed:
				 break;
			}		
		} else {
			modalityManager.Add (new AppModalHandle ("GamePopups/ShowNotConnectedPopup"), true, true);
			eventNotConnectedPopupModalStarted.Dispatch ();
		}
	}

	/// <summary>
	/// Adds 50 rows with a fixed id and name, ranks 15 to 64 and random scores from 500 to 4999,
	/// without parenting them under parent.
	/// </summary>
	private void AddFakeFriendsToList()
	{
		for (int i = 0; i < 50; i++)
		{
			string id = "1234";
			string rank = (15+i).ToString();
			string name = "Ibrakadabra";
			int s = UnityEngine.Random.Range (500, 5000);
			string score = string.Format ("{0:n0}", s);
			
			EventLeaderboardItem playersItem = GetLeaderboardElement ();
			playersItem.rank.text = rank;
			playersItem.name.text = name;
			playersItem.score.text = score;
			playersItem.scoreNumber = s;
			playersItem.ID = id;
			
			meAndEventPlayersItems.Add (playersItem);
		}
	
	}
}
