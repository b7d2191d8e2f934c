/*
 * Builds and manages the scrolling list of received energy requests and the list of ended-event
 * prizes. ShowMessages rebuilds the message rows from the request state model, keeping each avatar
 * in imageObjects at the same index as its URL in imageUrls, so the picture loader's index-based
 * callback lands on the right row. ShowPrizes rebuilds the prize rows from ended events. Rows call
 * back into SetAllToggleCheck, AcceptEnergy and SendEnergy; the last two claim the request, remove
 * the row, sync and dispatch a UI refresh.
 */
using System.Linq;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class MessagesListView : GameView {
	
	public Toggle 		selectAllToggle;

	public GameObject	sendButtonEnabled;
	public GameObject	sendButtonDisabled;

	public GameObject parentMessages;
	public GameObject parentPrizes;

	public GameObject prefabMessageAsks;
	public GameObject prefabMessageSent;
	public GameObject prefabPrizeEventEnd;
	public GameObject prefabPrizeGift;

	public ScrollRect scrollRect;

	private List<MessageAndPrizeItem> messageElementsList = new List<MessageAndPrizeItem>();
	private List<MessageAndPrizeItem> prizeElementsList = new List<MessageAndPrizeItem>();
	/// <summary>
	/// Entry i is the avatar URL for the row whose Image is imageObjects[i]; ShowMessages recreates
	/// both lists together.
	/// </summary>
	private List<string> imageUrls;
	private List<Image> imageObjects;

	/// <summary>
	/// True while OnClickHandlerSelectAll pushes the select-all state onto each row toggle, so
	/// SetAllToggleCheck returns early during that loop.
	/// </summary>
	private bool 		checkingActive;
	/// <summary>
	/// True while SetAllToggleCheck sets selectAllToggle from code, so OnClickHandlerSelectAll
	/// ignores that change; setting Toggle.isOn raises the toggle's value-changed event.
	/// </summary>
	private bool 		selectAllChanging;
	private bool		prizesScrollSet;

	#region Injects
	[Inject]
	public SoundManager soundManager
	{ get; set; }

	[Inject]
	public RequestsManager requestsManager
	{ get; set; }
	
	[Inject]
	public RelationshipStateModel relationshipStateModel
	{ get; set; }
	
	[Inject]
	public PictureLoadingManager pictureLoadingManager
	{ get; set; }

	[Inject]
	public RequestStateModel requestStateModel
	{ get; set; }

	[Inject]
	public EnergySystemService energySystemService
	{ get; set; }

	[Inject]
	public RefreshMessagesUI refreshMessagesUI
	{ get; set; }
	
	[Inject]
	public ISyncService syncService
	{ get; set; }
	
	[Inject]
	public PlayerInfoService playerInfoService
	{ get; set; }

	[Inject]
	public RequestReceivedSignal requestReceivedSignal
	{ get; set; }

	[Inject]
	public EventSystemService eventSystemService
	{ get; set; }

	[Inject]
	public EventConfigModel eventConfigModel
	{ get; set; }
	#endregion

	public int NumOfMessages()
	{
		return messageElementsList.Count;
	}

	public void ShowMessages()
	{
		imageUrls = new List<string>();
		imageObjects = new List<Image>();

        messageElementsList = new List<MessageAndPrizeItem>();
		// Destroy is deferred to the end of the frame, so the old children are still under
		// parentMessages while the new rows are added.
		foreach (Transform child in parentMessages.transform) {
			Destroy(child.gameObject);
		}
		try 
		{
			foreach (RequestStateData reqestItem in requestStateModel.GetAllSharedState()) 
			{
				// Only requests addressed to this player with status Received or AutoReceived are
				// considered; a request of another type builds no row, but if it is AutoReceived
				// it is still marked below.
				if (reqestItem.receiver == playerInfoService.PlayerId) 
				{
					if (reqestItem.status == RequestStatus.Received || reqestItem.status == RequestStatus.AutoReceived) 
					{
						string messageStr = string.Empty;

						MessageAndPrizeItem messageElement = null;

						if (reqestItem.type == RequestType.askFor)
						{
							try
							{
								// If the friend name lookup throws, messageStr stays empty and the
								// row is still created with blank text.
								messageStr = relationshipStateModel.GetFriendName(reqestItem.sender) + " " + GameLocalization.Get("messageElementAsksBody");
							}
							catch (Exception)
							{
								Console.WriteLine("Cannot get FriendName " + reqestItem.sender);
							}

							messageElement = GetMessageAsksElement();
						}
						if (reqestItem.type == RequestType.gift)
						{
							try
							{
								messageStr = relationshipStateModel.GetFriendName(reqestItem.sender) + " " + GameLocalization.Get("messageElementSentBody");
							}
							catch (Exception)
							{
								Console.WriteLine("Cannot get FriendName " + reqestItem.sender);
							}
							
							messageElement = GetMessageSentElement();
						}

						if (null != messageElement)
						{
							imageUrls.Add(relationshipStateModel.GetFriendImage(reqestItem.sender));
							
							messageElement.id = reqestItem.id;
							messageElement.senderId = reqestItem.sender;
							messageElement.messageText.text = messageStr;
							
							messageElementsList.Add(messageElement);
							
							imageObjects.Add(messageElement.avatar);
							
							PutElementInScrollList(messageElement, parentMessages);
						}


						if (reqestItem.status == RequestStatus.AutoReceived) 
						{
							requestStateModel.MarkReceivedRequest(reqestItem.id);
						}
					}
				}
			}
			// Reached only if the whole loop finished. An exception anywhere in the loop skips
			// this dispatch, yet the rows already added still get their images loaded below.
			requestReceivedSignal.Dispatch(null);
		}
		catch (Exception)
		{
			Console.WriteLine("Cannot get AllSharedState");
		}
		
		pictureLoadingManager.LoadImages(imageUrls, PictureLoaderCallback);
		
		CheckToDisableSendButton();
		
		scrollRect.verticalNormalizedPosition = 1f;
	}

	public void PictureLoaderCallback(Sprite loadedSprite, int index)
	{
		// Guards against an index beyond the current list and against an Image that is null or
		// already destroyed, since UnityEngine.Object equality treats destroyed objects as null.
		if(imageObjects.Count > index && null!= imageObjects.ElementAt(index)) {		
			imageObjects.ElementAt(index).sprite = loadedSprite;
		}
	}

	public void ShowPrizes()
	{
		foreach (Transform child in parentPrizes.transform)
		{
			Destroy(child.gameObject);
		}

		prizeElementsList = new List<MessageAndPrizeItem>();

		List<EventStateData> endedEvents = eventSystemService.GetEndedEvents();
		for (int i = 0; i < endedEvents.Count; i++)
		{
			string eventName = eventConfigModel.GetName(endedEvents[i].id);

			MessageAndPrizeItem prizeElement = GetPrizeEventEndElement();

			prizeElement.id = endedEvents[i].id;
			prizeElement.messageText.text = "The \"" + eventName + "\" has ended!";

			prizeElementsList.Add(prizeElement);

			PutElementInScrollList(prizeElement, parentPrizes);
		}

		HideSendButton();

		scrollRect.verticalNormalizedPosition = 1f;

		prizesScrollSet = false;
	}

	private void PutElementInScrollList(MessageAndPrizeItem listElement, GameObject parent)
	{
		// SetParent keeps the world transform by default, so the local rotation, depth and scale
		// are reset afterwards to sit flat in the list; SetAsLastSibling keeps rows in creation
		// order.
		listElement.transform.SetParent(parent.transform);
		listElement.transform.localEulerAngles = new Vector3(0, 0, 0);
		listElement.transform.localPosition = new Vector3(listElement.transform.localPosition.x, listElement.transform.localPosition.y, 0);
		listElement.transform.localScale = new Vector3(1f, 1f, 1f);
		listElement.transform.SetAsLastSibling();
	}

	public void CheckPrizesScroll()
	{
		// Runs once per ShowPrizes call; later calls do nothing until ShowPrizes clears the flag
		// again.
		if (!prizesScrollSet)
		{
			scrollRect.inertia = false;
			StartCoroutine(SetAndStopPrizeScroll());
			prizesScrollSet = true;
		}
	}

	private IEnumerator SetAndStopPrizeScroll()
	{
		// Resumes on the next frame, then stops any motion and jumps to the top; inertia stays off
		// until then, so no momentum carries over.
		yield return null;

		scrollRect.StopMovement();
		scrollRect.verticalNormalizedPosition = 1f;

		scrollRect.inertia = true;
	}

	private MessageAndPrizeItem GetMessageAsksElement()
	{
		// The prefab must carry a MessageAndPrizeItem, otherwise GetComponent yields null and the
		// next line throws; the back-reference lets the row's handlers reach this list.
		GameObject listElementObject = Instantiate(prefabMessageAsks);
		
		MessageAndPrizeItem messageElement = listElementObject.GetComponent<MessageAndPrizeItem>();
		messageElement.messagesListView = this;
		
		return messageElement;
	}
	
	private MessageAndPrizeItem GetMessageSentElement()
	{
		GameObject listElementObject = Instantiate(prefabMessageSent);
		
		MessageAndPrizeItem messageElement = listElementObject.GetComponent<MessageAndPrizeItem>();
		messageElement.messagesListView = this;
		
		return messageElement;
	}



	private MessageAndPrizeItem GetPrizeEventEndElement()
	{
		GameObject listElementObject = Instantiate(prefabPrizeEventEnd);
		
		MessageAndPrizeItem prizeElement = listElementObject.GetComponent<MessageAndPrizeItem>();
		prizeElement.messagesListView = this;
		
		return prizeElement;
	}
	

	private MessageAndPrizeItem GetPrizeGiftElement()
	{
		GameObject listElementObject = Instantiate(prefabPrizeGift);
		
		MessageAndPrizeItem prizeElement = listElementObject.GetComponent<MessageAndPrizeItem>();
		prizeElement.messagesListView = this;
		
		return prizeElement;
	}




	public void OnClickHandlerSelectAll()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		if (!selectAllChanging) {
			checkingActive = true;

			foreach (MessageAndPrizeItem message in messageElementsList) 
			{
				message.toggle.isOn = selectAllToggle.isOn;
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
	
	private void HideSendButton()
	{
		sendButtonEnabled.SetActive(false);
		sendButtonDisabled.SetActive(false);
	}

	private void CheckToDisableSendButton()
	{
		// Hides both the enabled and the disabled send button, so both branches of CheckSendButton
		// leave the send button hidden.
		HideSendButton();
	}

	public void CheckSendButton(ModalPopupMessage.MessagesTabs enableTab)
	{
		if (enableTab == ModalPopupMessage.MessagesTabs.MESSAGE)
		{
			CheckToDisableSendButton();
		}
		else 
		{
			HideSendButton();
		}
	}
	
	public void SetAllToggleCheck()
	{
		// selectAllToggle is first forced off, then turned on only when the list is non-empty and
		// every row toggle is on. For example, three rows with two on leave it off, and an empty
		// list leaves it off too.
		if (!checkingActive)
		{
			selectAllChanging = true;
			selectAllToggle.isOn = false;
			selectAllChanging = false;
			
			if (null != messageElementsList && messageElementsList.Count > 0)
			{
				bool allChecked = true;
				
				foreach (MessageAndPrizeItem message in messageElementsList) 
				{
					if (!message.toggle.isOn)
					{
						allChecked = false;
					}
				}
				
				if (allChecked)
				{
					selectAllChanging = true;
					selectAllToggle.isOn = true;
					selectAllChanging = false;
				}
			}
			
			CheckToDisableSendButton();
		}
	}

	public void OnClickHandlerSend()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
	}
	
	public void AcceptEnergy(string id)
	{
		requestStateModel.ClaimReceivedRequest(id);
		// Claims the request, then adds one energy; the row is removed before syncing, so it is
		// already gone when the refresh signal goes out.
		energySystemService.ChargeEnergy(1);
		
		RemoveElementFromMessageList(id);
		
		syncService.SyncData();
		
		refreshMessagesUI.Dispatch();
	}
	
	public void SendEnergy(string id, string senderId)
	{
		requestStateModel.ClaimReceivedRequest(id);

		List<string> friendIdToSend = new List<string>();
		friendIdToSend.Add(senderId);
		requestsManager.SendRequest(friendIdToSend, RequestType.gift);

		RemoveElementFromMessageList(id);
		
		syncService.SyncData();
		
		refreshMessagesUI.Dispatch();
	}

	private void RemoveElementFromMessageList(string id)
	{
		// Rebuilds the list instead of removing in place. Every row with a matching id is
		// destroyed, so duplicates all go, and an unknown id leaves the rows as they were.
		List<MessageAndPrizeItem> oldMessageElementsList  = this.messageElementsList;
		this.messageElementsList  = new List<MessageAndPrizeItem>();
		
		for (int i = 0; i < oldMessageElementsList.Count; i++) 
		{
			if (oldMessageElementsList[i].id == id)
			{
				Destroy(oldMessageElementsList[i].gameObject);
			}
			else
			{
				this.messageElementsList.Add(oldMessageElementsList[i]);
			}
		}
	}
	
}
