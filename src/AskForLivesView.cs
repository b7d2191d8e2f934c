/*
 * Shows the player's social-network friends as rows with check boxes, a select-all toggle and a
 * send button that follows the selection, so lives can be asked from the ticked friends. When
 * logged in, ShowAskForLivesList rebuilds the rows two per instantiated prefab, queues avatar
 * loads, and pads the grid with an invite button. When not logged in, it shows a placeholder panel
 * and waits for the login signal. The checkingActive and selectAllChanging flags stop row toggles
 * and the select-all toggle from re-triggering each other while the code sets them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TabTale.Services;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using TabTale;

/// <summary>
/// One friend row. ID is what gets sent for this friend, and viewScript points back to the view so
/// a toggle change can recompute the select-all state.
/// </summary>
public class AskForLivesElement: MonoBehaviour
{
	[HideInInspector]
	public string ID;
	
	public Image avatar;
	public Text name;
	public Toggle toggle;
	
	public AskForLivesView viewScript;
	
	/// <summary>
	/// Disabling the behaviour stops Unity's per-frame callbacks on each row, and the row starts
	/// unticked until ShowAskForLivesList ticks every row it builds.
	/// </summary>
	void Awake()
	{
		enabled = false;
		toggle.isOn = false;
	}
	
	/// <summary>
	/// Forwards a row's toggle change to the view, which ignores it while checkingActive is set
	/// during bulk updates.
	/// </summary>
	public void OnClickHandlerSelectClicked()
	{
		// viewScript is assigned only when GetAskForLivesElement hands the row out, so a row that
		// was never handed out does nothing here.
		if (viewScript != null)
		{
			viewScript.SetAllToggleCheck();
		}
	}
}

public class AskForLivesView: GameView 
{
    [Inject]
	public RelationshipStateModel relationshipStateModel { get; set; }

	[Inject]
	public SocialStateModel socialStateModel { get; set;}
	
	[Inject]
	public ISocialNetworkService socialNetwork { get; set;}
	
    // Signals
    [Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set;}	

	[Inject]
	public PictureLoadingManager pictureLoadingManager { get; set;}
	
	[Inject]
	public RequestsManager requestsManager { get; set;}
	
	[Inject]
	public NetworkCheck networkCheck { get; set;}

	// Signals
	[Inject]
	public AskForLivesPopupAnimationOutFinished askForLivesPopupAnimationOutFinished {get;set;}
	
	public GameObject parent;
    public GameObject prefab;
    public GameObject connectedPanel;
    public GameObject notConnectedPanel;
    public Toggle selectAllToggle;
    public GameObject sendButtonEnabled;
    public GameObject sendButtonDisabled;
    public GameObject prefabFBInviteElement;
    public GameObject prefabFBInviteFriends;

    /// <summary>
    /// PictureLoaderCallback looks up imageObjects by the index it is given, so URLs and avatar
    /// Images are appended together in the same order, one entry per friend.
    /// </summary>
    List<string> imageUrls;
    List<Image> imageObjects;
    List<AskForLivesElement> elementsList = new List<AskForLivesElement>();
    /// <summary>
    /// Holds the hidden second slot of the last instantiated pair until the next friend claims it;
    /// null means the next request must instantiate a new pair.
    /// </summary>
    AskForLivesElement availableElement;

    /// <summary>
    /// checkingActive makes SetAllToggleCheck return early while code sets row toggles in bulk;
    /// selectAllChanging makes OnClickHandlerSelectAll ignore select-all changes made by code
    /// instead of copying them to every row.
    /// </summary>
    bool checkingActive = false;
    bool selectAllChanging = false;

	
    public void CheckLoginAndShowleaderboard()
    {
        if (socialNetwork.IsLoggedIn)
        {
            connectedPanel.SetActive(true);
            notConnectedPanel.SetActive(false);
            selectAllToggle.interactable = true;
            ShowAskForLivesList();
        }
        else
        {
            connectedPanel.SetActive(false);
            notConnectedPanel.SetActive(true);
            selectAllToggle.interactable = false;
            // Removing before adding keeps repeated calls while logged out from registering the
            // handler twice.
            socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
            socialLoginCompletedSignal.AddListener(OnSocialLoginCompleted);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribing here stops a later login from calling into a destroyed view.
        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
    }
    
    void ShowAskForLivesList()
    {
        foreach (Transform child in parent.transform)
        {
            // Unity defers Destroy to the end of the frame, so the old rows are still children
            // while the new ones are appended.
            UnityEngine.Object.Destroy(child.gameObject);
        }

        List<string> IDs = new List<string>();
        foreach (RelationshipStateData one in relationshipStateModel.GetAllSharedState())
        {
            IDs.Add(one.id);
        }
        // The player's own ID may appear in the shared state; rows are made only for other IDs.
        string playerId = socialStateModel.GetPlayerId();

        imageUrls = new List<string>();
        imageObjects = new List<Image>();
        elementsList = new List<AskForLivesElement>();
        if (socialNetwork.IsLoggedIn)
        {
            // Rows come in pairs from one prefab; only the first row of each pair attaches the
            // pair's parent, the second fills its second slot.
            for (int i = 0; i < IDs.Count; ++i)
            {
                if (IDs[i] != playerId)
                {
                    string imageUrl = relationshipStateModel.GetFriendImage(IDs[i]);
                    string name = relationshipStateModel.GetFriendName(IDs[i]);

                    imageUrls.Add(imageUrl);

                    // Example: IDs [A, player, B, C] give A as row 1, which is friend1 of a new
                    // pair; B as row 2, which fills that pair's friend2 slot; and C as row 3,
                    // which is friend1 of a second pair.
                    AskForLivesElement element = GetAskForLivesElement();
                    element.name.text = name;
                    imageObjects.Add(element.avatar);
                    element.ID = IDs[i];
                    elementsList.Add(element);
                    // The parity counts only added rows, so the player's own skipped ID does not
                    // shift the pairing.
                    if (elementsList.Count % 2 == 1)
                    {
                        // An odd count means this row is friend1 of a freshly instantiated pair,
                        // so the pair root is attached to the grid with zero rotation, unit scale
                        // and z set to 0, and placed last.
                        element.transform.parent.SetParent(parent.transform);
                        element.transform.parent.localEulerAngles = new Vector3(0, 0, 0);
                        element.transform.parent.localPosition = new Vector3(element.transform.localPosition.x, element.transform.localPosition.y, 0);
                        element.transform.parent.localScale = new Vector3(1, 1, 1);
                        element.transform.parent.SetAsLastSibling();
                    }
                }
            }
            // Loading starts only after every row exists, so each index the callback receives has
            // an Image in imageObjects.
            pictureLoadingManager.LoadImages(imageUrls, PictureLoaderCallback);

            // An even count (including zero) means every pair is full, so a separate invite
            // element is appended. An odd count leaves the last pair's friend2 slot empty, and the
            // invite button fills it. For example, 3 friends take the replace path and 0 friends
            // get only the standalone element.
            if (elementsList.Count % 2 == 0)
            {
                AddFBInviteElement();
            }
            else
            {
                ReplaceFriend2WithFBInvite(elementsList.Last().gameObject);
            }
        }

        // Every row starts ticked. The flag suppresses the per-row SetAllToggleCheck calls, and
        // the single call afterwards sets select-all and the send button once.
        checkingActive = true;
        foreach (AskForLivesElement one in elementsList)
        {
            one.toggle.isOn = true;
        }
        checkingActive = false;
        SetAllToggleCheck();

        CheckToDisableSendButton();
    }
    
    /// <summary>
    /// Counts ticked rows, so an empty list gives 0.
    /// </summary>
    public int NumOfSelectedInList()
    {
        int res = 0;
        foreach (AskForLivesElement element in elementsList)
        {
            if (element.toggle.isOn)
            {
                ++res;
            }
        }

        return res;
    }
   
    public void PictureLoaderCallback(Sprite loadedSprite, int index)
    {
        // index is a position in imageObjects; ElementAt throws if it is outside the list.
        imageObjects.ElementAt(index).sprite = loadedSprite;
    }

    /// <summary>
    /// Rows alternate between the two slots of a prefab. The first call instantiates a pair,
    /// returns friend1 and parks friend2 hidden in availableElement; the next call reactivates and
    /// returns friend2. The second slot stays a child of its pair, which is why only odd rows
    /// attach the pair to the grid.
    /// </summary>
    AskForLivesElement GetAskForLivesElement()
    {
        if (null != availableElement)
        {
            availableElement.gameObject.SetActive(true);
            AskForLivesElement res = availableElement;
            availableElement = null;
            res.viewScript = this;
            return res;
        }
        else
        {
            GameObject elementPair = UnityEngine.Object.Instantiate(prefab) as GameObject;
            availableElement = elementPair.GetComponent<TwoFriendsElementControl>().friend2;
            availableElement.gameObject.SetActive(false);
            elementPair.GetComponent<TwoFriendsElementControl>().friend1.viewScript = this;
            return elementPair.GetComponent<TwoFriendsElementControl>().friend1;
        }
    }

    /// <summary>
    /// Appends a standalone invite element as the grid's last child, with the same transform
    /// normalisation as the friend pairs.
    /// </summary>
    private void AddFBInviteElement()
    {
        GameObject element = Instantiate(prefabFBInviteElement);
        element.transform.SetParent(parent.transform);
        element.transform.localEulerAngles = new Vector3(0, 0, 0);
        element.transform.localPosition = new Vector3(element.transform.localPosition.x, element.transform.localPosition.y, 0);
        element.transform.localScale = new Vector3(1, 1, 1);
        element.transform.SetAsLastSibling();
    }

    /// <summary>
    /// friend1 is the last added row, which is a friend1 slot whenever the count is odd. The invite
    /// button takes friend2's local position inside the same pair, gets its label on child index 1,
    /// and the unused friend2 is hidden.
    /// </summary>
    private void ReplaceFriend2WithFBInvite(GameObject friend1)
    {
        AskForLivesElement friend2 = friend1.transform.parent.GetComponent<TwoFriendsElementControl>().friend2;
        GameObject fbInviteFriends = Instantiate(prefabFBInviteFriends);
        fbInviteFriends.transform.SetParent(friend1.transform.parent);
        fbInviteFriends.transform.localEulerAngles = new Vector3(0, 0, 0);
        fbInviteFriends.transform.localPosition = friend2.transform.localPosition;
        fbInviteFriends.transform.localScale = new Vector3(1, 1, 1);
        fbInviteFriends.transform.SetAsLastSibling();
        fbInviteFriends.transform.GetChild(1).gameObject.GetComponent<Text>().text = GameLocalization.Get("commonInviteToFriendsButtonLabel");
        friend2.gameObject.SetActive(false);
    }

    public void OnClickHandlerSelectAll()
    {
        // A select-all change made by the user is copied to every row. checkingActive stops each
        // row from calling SetAllToggleCheck, which would reset select-all partway through the
        // loop.
        if (!selectAllChanging)
        {
            checkingActive = true;
            foreach (AskForLivesElement one in elementsList)
            {
                one.toggle.isOn = selectAllToggle.isOn;
            }
            checkingActive = false;

            CheckToDisableSendButton();
        }
    }

    private void EnableSendButton()
    {
        sendButtonEnabled.SetActive(true);
        sendButtonDisabled.SetActive(false);
    }

    private void DisableSendButton()
    {
        sendButtonEnabled.SetActive(false);
        sendButtonDisabled.SetActive(true);
    }

    /// <summary>
    /// The send button is enabled when at least one row is ticked, and disabled when the list is
    /// empty or every row is unticked.
    /// </summary>
    private void CheckToDisableSendButton()
    {
        if (elementsList.Count > 0)
        {
            bool allNotToggled = true;
            foreach (AskForLivesElement one in elementsList)
            {
                if (one.toggle.isOn)
                {
                    allNotToggled = false;
                }
            }
            if (allNotToggled)
            {
                DisableSendButton();
            }
            else
            {
                EnableSendButton();
            }
        }
        else
        {
            DisableSendButton();
        }
    }

    public void OnClickHandlerSend()
    {
        // The close signal is dispatched when SendRequest reports a count of 0 or less, when there
        // is no connection, or when any exception is thrown; with a positive count no close signal
        // is dispatched here.
        try
        {
            if (networkCheck.HasInternetConnection())
            {
                List<string> lst = new List<string>();
                foreach (AskForLivesElement element in elementsList)
                {
                    if (element.toggle.isOn)
                    {
                        lst.Add(element.ID);
                        Debug.Log(element.ID);
                    }
                }
				int count = requestsManager.SendRequest(lst, RequestType.askFor);
				if (count <= 0)
				{
					askForLivesPopupAnimationOutFinished.Dispatch();
				}
			}
			else
			{
				Console.WriteLine("Garfield: No internet connection!!");
				askForLivesPopupAnimationOutFinished.Dispatch();
			}
		}
		catch(Exception e)
		{
			Console.WriteLine("Exception while asking friends: "+e);
			askForLivesPopupAnimationOutFinished.Dispatch();
		}
    }

    /// <summary>
    /// Recomputes select-all from the rows: it forces it off, then turns it on only if the list is
    /// non-empty and every row is ticked. Example: 3 rows with 2 ticked leave select-all off and
    /// the send button enabled. selectAllChanging around each set keeps OnClickHandlerSelectAll
    /// from copying the value back to the rows.
    /// </summary>
    public void SetAllToggleCheck()
    {
        if (!checkingActive)
        {
            selectAllChanging = true;
            selectAllToggle.isOn = false;
            selectAllChanging = false;
            if (elementsList.Count > 0)
            {
                bool hasAllBeenToggled = true;
                foreach (AskForLivesElement one in elementsList)
                {
                    if (!one.toggle.isOn)
                    {
                        hasAllBeenToggled = false;
                    }
                }
                if (hasAllBeenToggled)
                {
                    selectAllChanging = true;
                    selectAllToggle.isOn = true;
                    selectAllChanging = false;
                }
            }

            CheckToDisableSendButton();
        }
    }

    /// <summary>
    /// Runs once per subscription: it rebuilds only if the view is active in the hierarchy and the
    /// service now reports a login, then unsubscribes either way. The signal's own arguments are
    /// not used.
    /// </summary>
    void OnSocialLoginCompleted(bool isLoggedIn, String userId)
    {
        if (this.gameObject.activeInHierarchy && socialNetwork.IsLoggedIn)
        {
            CheckLoginAndShowleaderboard();
        }
        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
    }
}
