/*
 * Backs one row of the messages or prizes list. The owning MessagesListView creates the row from a
 * prefab, sets its id, its text and, for message rows, senderId, and assigns itself to
 * messagesListView. The row's click handlers call back into that list to accept or send energy or
 * to recompute the select-all toggle. On Awake the row fills whichever localized labels its prefab
 * has.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class MessageAndPrizeItem : GameView {
	
	public string id;
	public string senderId;
	
	public Image avatar;
	public Text title;
	public Text messageText;

	public Toggle toggle;

	public MessagesListView messagesListView;

	public Text sentTitle;
	public Text asksTitle;

	public Text sentBody;
	public Text asksBody;

	public Text sentButtonLabel;
	public Text asksButtonLabel;

	#region Injects

	[Inject]
	public IModalityManager modalityManager
	{ get; set; }
	
	[Inject]
	public ReadMessagePopupModalStarted readMessagePopupModalStarted
	{ get; set; }

	[Inject]
	public SoundManager soundManager
	{ get; set; }

	[Inject]
	public DeltaDNAEventsService analytics
	{ get; set; }
	#endregion


	/// <summary>
	/// Every label is optional, so one script serves prefabs that carry only the sent labels or
	/// only the asks labels; a null field is skipped rather than written.
	/// </summary>
	private void Translate()
	{
		if (sentTitle != null)
		{
			sentTitle.text = GameLocalization.Get("messageElementSentTitle");
		}
		
		if (asksTitle != null)
		{
			asksTitle.text = GameLocalization.Get("messageElementAsksTitle");
		}

		if (sentBody != null)
		{
			sentBody.text = GameLocalization.Get("messageElementSentBody");
		}
		
		if (asksBody != null)
		{
			asksBody.text = GameLocalization.Get("messageElementAsksBody");
		}

		if (sentButtonLabel != null)
		{
			sentButtonLabel.text = GameLocalization.Get("commonAccept");
		}
		
		if (asksButtonLabel != null)
		{
			asksButtonLabel.text = GameLocalization.Get("commonSend");
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Translate();
	}

	private void OpenReadMessagePopup()
	{
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ReadMessagePopup", IModalMaskType.Masked), true, true);
		readMessagePopupModalStarted.Dispatch(id);
	}


	public void OnClickHandlerOpenMessage()
	{
		OpenReadMessagePopup();

		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
	}

	public void OnClickHandlerSelectClicked()
	{
		if (null != messagesListView)
		{
			soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
			
			messagesListView.SetAllToggleCheck();
		}
	}
	
	/// <summary>
	/// The analytics event is recorded before the null check, so it is logged even when the row has
	/// no list view and nothing gets accepted.
	/// </summary>
	public void OnClickHandlerAcceptEnergy()
	{
		analytics.LifeAcceptedEvent();

		if (null != messagesListView)
		{
			messagesListView.AcceptEnergy(id);
		}
	}
	
	public void OnClickHandlerSendEnergy()
	{
		analytics.LifeSentEvent();

		if (null != messagesListView)
		{
			messagesListView.SendEnergy(id, senderId);
		}
	}
}
