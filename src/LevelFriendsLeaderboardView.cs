/*
 * Builds a per-level leaderboard of the player and social-network friends. When logged in,
 * CheckLoginAndShowleaderboard requests fresh scores for the level, draws the list at once from
 * cached data and redraws when the score update signal fires. When not logged in, it shows the
 * not-connected panel and waits for a login, then refreshes relationships and retries.
 * ShowFBLeaderboard destroys the old rows, creates a row for each qualifying friend plus a
 * highlighted row for the player, requests avatars by list index, and sorts the rows by descending
 * score before parenting them. Each signal handler removes itself after firing, and OnDestroy
 * removes all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class LevelFriendsLeaderboardView : GameView
{
	[Inject]
	public ISocialSync socialSync { get; set; }
	[Inject]
	public RelationshipsScoresUpdateSignal relationshipsScoresUpdateSignal { get; set; }
	[Inject]
	public RelationshipsUpdateSignal relationshipsUpdateSignal { get; set; }
	[Inject]
	public RelationshipScoreStateModel relationshipScoreStateModel { get; set; }
	[Inject]
	public RelationshipStateModel relationshipStateModel { get; set; }
	[Inject]
	public SocialStateModel socialStateModel { get; set; }
	[Inject]
	public RemoteImageService remoteImageService { get; set; }
	[Inject]
	public ISocialNetworkService socialNetwork { get; set; }
	[Inject]
	public LevelStateModel levelStateModel { get; set; }
	[Inject]
	public MapConfigModel mapConfigModel { get; set; }

	[Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

	[Inject]
	public GeneralParameterConfigModel generalParameters { get; set; }

	[Inject]
	public PictureLoadingManager pictureLoadingManager { get; set; }

	[Inject]
	public RequestsManager requestsManager { get; set; }
	[Inject]
	public NetworkCheck networkCheck { get; set; }
	[Inject]
	public ISyncService syncService { get; set; }
	
	public GameObject parent;
	public GameObject prefab;

	public GameObject connectedPanel;
	public GameObject notConnectedPanel;

	public Sprite fbEmptyUserImage;

	public List<Sprite> fakeFriendsAvatars;

	private List<string> imageUrls;
	private List<Image> imageObjects;

	public int level = -1;

	/// <summary>
	/// Rows from the latest draw, cleared on each redraw; OnClickHandlerSendLife also reads them as
	/// the recipient list.
	/// </summary>
	private List<FBFriendListElement> meAndFriendsItems = new List<FBFriendListElement>(30);
	
	public void CheckLoginAndShowleaderboard(int level)
	{
		this.level = level;



		if (this.socialNetwork.IsLoggedIn) 
		{
			socialSync.RefreshRelationsScores (level.ToString ());

			// Removing before adding keeps repeated calls from registering the handler twice.
			relationshipsScoresUpdateSignal.RemoveListener (OnRelationshipsScoresUpdateComplete);
			relationshipsScoresUpdateSignal.AddListener (OnRelationshipsScoresUpdateComplete);


			connectedPanel.SetActive (true);
			notConnectedPanel.SetActive (false);
			// Drawn now from cached scores, and drawn again when the score refresh signal fires.
			ShowFBLeaderboard (this.level);
		} 
		else 
		{
			connectedPanel.SetActive (false);
			notConnectedPanel.SetActive (true);



			socialLoginCompletedSignal.RemoveListener (OnSocialLoginCompleted);
			socialLoginCompletedSignal.AddListener(OnSocialLoginCompleted);			
		}

	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
		socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
		relationshipsScoresUpdateSignal.RemoveListener(OnRelationshipsScoresUpdateComplete);
		relationshipsUpdateSignal.RemoveListener(OnRelationshipsUpdateComplete);
	}

	void ShowFBLeaderboard(int level) {
		foreach (Transform child in parent.transform) {
			Destroy(child.gameObject);
		}
		

		List<string> ids = new List<string>();

		foreach(var o in relationshipStateModel.GetAllSharedState())
		{
			ids.Add(o.id);
			Debug.Log("MapPlayerLeaderboardView: Getting shared item ID " + o.id);
		}

		meAndFriendsItems.Clear();

			
		Debug.Log("MapPlayerLeaderboardView: Showing FB friends leaderboard panel for level " + level + string.Empty);
		string playerName = socialStateModel.GetPlayerName();
		string playerPhoto = socialStateModel.GetProfileImage().value;
		string playerId = socialStateModel.GetPlayerId();
		Debug.Log("MAP LEADERBOARD VIEW" + playerPhoto);
			int playerLevelScore;
		// level is used directly as an index into the "Default" map's level names, so it must be
		// in range.
		string levelName = mapConfigModel.GetMapConfigById("Default").levelNames[level];
			playerLevelScore = levelStateModel.GetLevel(levelName).score;
			// In the Game scene, the player's row shows the higher of the saved level score and
			// the current game score.
			if (Application.loadedLevelName == "Game" && playerLevelScore < Game.game.score)
				playerLevelScore = Game.game.score;
			string levelId = level.ToString();

			imageUrls = new List<string>();
			imageObjects = new List<Image>();



		if(this.socialNetwork.IsLoggedIn)
		{
			for(int i = 0; i < ids.Count; i++)
			{
				// The lookup key is the level id, so every iteration fetches the same score entry.
				var relationshipScore = relationshipScoreStateModel.GetSharedStateItem(levelId);

				if(relationshipScore == null)
					continue;

				bool exists = relationshipScore.scores.Exists(x => x.playerId == ids[i]);

				// The player's own id is skipped here, because the player always gets a separate
				// highlighted row below.
				if(exists && ids[i] != playerId)
				{
					string photoUrl = relationshipStateModel.GetFriendImage(ids[i]);
					string name = relationshipStateModel.GetFriendName(ids[i]);
					int friendMaxLeve = relationshipStateModel.GetFriendMaxLevel(ids[i]);
					int playerScore = relationshipScore.scores.FirstOrDefault( x => x.playerId == ids[i]).score;
					
					if (level <= friendMaxLeve) {
						// This rank is provisional and is overwritten after sorting.
						int rank = i + 1;
						// imageUrls and imageObjects grow in step, so URL index i matches avatar
						// i, which PictureLoaderCallback relies on.
						imageUrls.Add(photoUrl);						
						FBFriendListElement view = GetLeaderboardElement();
						view.rank.text = rank.ToString();
						view.name.text = name;
						imageObjects.Add(view.avatar);
						view.score.text = playerScore.ToString();
						view.scoreNumber = playerScore;
						view.ID = ids[i];
						
							meAndFriendsItems.Add(view);
					}
				}
			}
		}

		
		imageUrls.Add(playerPhoto);
		FBFriendListElement meElementView = GetLeaderboardElement();
		// The highlight color marks the player's row; the loop at the end finds that row by
		// comparing this color.
		meElementView.background.color = new Color32(255, 192, 0, 255);
		
		// A null or empty name falls back to "Me".
		if (playerName == null || playerName.Length == 0) {
			meElementView.name.text = "Me";
		} else {
			meElementView.name.text = playerName;
		}
		imageObjects.Add(meElementView.avatar);
		meElementView.score.text = playerLevelScore.ToString();
		meElementView.scoreNumber = playerLevelScore;
		meElementView.ID = playerId;
		meElementView.DisableRewardButton ();
		meAndFriendsItems.Add(meElementView);
			
			// Loading starts before the sort, but the callback indexes imageObjects, which is not
			// reordered, so avatars still reach the right rows.
			pictureLoadingManager.LoadImages(imageUrls, PictureLoaderCallback);


		// Sorts by descending score; for example, scores 120, 300, 250 end up as 300, 250, 120
		// with ranks 1, 2, 3. List.Sort is not stable, so equal scores may appear in any order.
		meAndFriendsItems.Sort(delegate(FBFriendListElement x, FBFriendListElement y) {
			if(x.scoreNumber < y.scoreNumber)
				return 1;			
			if(x.scoreNumber > y.scoreNumber)
				return -1;

			return 0;
		});
		
		int myElementIndex = -1;
		Color32 highlightColor = new Color32(255, 192, 0, 255);
		for(int i = 0; i < meAndFriendsItems.Count; i++)
		{
			
			FBFriendListElement el = meAndFriendsItems[i];


			el.transform.SetParent(parent.transform);
			el.transform.localEulerAngles = new Vector3(0f,0f,0f);			
			el.transform.localPosition = new Vector3(el.transform.localPosition.x, el.transform.localPosition.y, 0f);			
			el.transform.localScale = new Vector3(1f,1f,1f);			
			
			el.rank.text = (i +1).ToString();
			el.transform.SetAsLastSibling();
			
			if(el.background.color == highlightColor)
				myElementIndex = i;
		}
	}

	public void OnClickHandlerSendLife()
	{
		List<string> friendIds = new List<string>();
		// Collects the ID of every row currently drawn and sends them all in one gift request.
		foreach (FBFriendListElement o in meAndFriendsItems) {
			friendIds.Add(o.ID);
		}

		requestsManager.SendRequest (friendIds, RequestType.gift);

	}




	public void SendEnergyToFriend(string friendId)
	{
		List<string> friendIds = new List<string>();

		friendIds.Add(friendId);

		requestsManager.SendRequest (friendIds, RequestType.gift);

		// Syncs right after the single-friend request.
		syncService.SyncData ();
	}



	
	public void PictureLoaderCallback(Sprite loadedSprite, int index) {
		// Indices past the current avatar list are ignored.
		if (imageObjects.Count > index) {
			imageObjects.ElementAt(index).sprite =  loadedSprite;
		}
	}

	private FBFriendListElement GetLeaderboardElement()
	{
		GameObject view = GameObject.Instantiate (prefab);
		// Each row gets a back-reference to this view.
		view.GetComponent<FBFriendListElement> ().leaderboardView = this;
		return view.GetComponent<FBFriendListElement>();
	}
	
	void OnSocialLoginCompleted(bool isLoggedIn, string userId)
	{
		// Redraws only if the view is active and the session is logged in; the listener is removed
		// either way, so it handles just one login event.
		if(this.gameObject.activeInHierarchy == true && this.socialNetwork.IsLoggedIn == true)
		{		
			socialSync.RefreshRelationships();
			
			relationshipsUpdateSignal.RemoveListener (OnRelationshipsUpdateComplete);
			relationshipsUpdateSignal.AddListener(OnRelationshipsUpdateComplete);
			
			CheckLoginAndShowleaderboard(this.level);
		}
		
		socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
	}

	private void OnRelationshipsScoresUpdateComplete(HashSet<string> levels)
	{
			// The levels argument is ignored, and the current level is always redrawn.
			ShowFBLeaderboard (this.level);
		relationshipsScoresUpdateSignal.RemoveListener (OnRelationshipsScoresUpdateComplete);

	}

	void OnRelationshipsUpdateComplete()
	{
		CheckLoginAndShowleaderboard(this.level);
		
		relationshipsUpdateSignal.RemoveListener (OnRelationshipsUpdateComplete);
	}
	
	void AddFakeFriendsToList()
	{
		// Pads the list to 10 rows. For example, 3 existing rows get 7 fakes numbered 1 to 7, with
		// names and scores read from "fb_fake_friend_<i>" and "fb_fake_friend_<i>_score", falling
		// back to "Friend" and 1.
		int numOfFriendsToAdd = 10 - meAndFriendsItems.Count;
		if (numOfFriendsToAdd <= 0)
			return;

		for (int i = 1; i <= numOfFriendsToAdd; i++) {
			FBFriendListElement view = GetLeaderboardElement();

			string fakeFriendPrefix = "fb_fake_friend_" + i;
			string friendName = generalParameters.GetString(fakeFriendPrefix, "Friend");
			int friendScore = generalParameters.GetInt(fakeFriendPrefix + "_score", 1);

			view.name.text = friendName;
			// Avatars are taken in order and wrap every 12.
			view.avatar.sprite = fakeFriendsAvatars[(i-1) % 12];
			view.score.text = friendScore.ToString();
			view.scoreNumber = friendScore;
			meAndFriendsItems.Add(view);
		}
	}

}
