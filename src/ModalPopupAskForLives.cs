/*
 * Runs the ask-for-lives popup and localizes its labels on Awake. The started signal asks the view
 * to check login and show its list, then plays the in animation. Closing plays a sound, triggers
 * the out animation and syncs data, but the panel is closed through AppModalView only when the
 * out-finished signal arrives. Sending reports analytics only when the popup sits beside an
 * out-of-lives popup.
 */
using UnityEngine;
using TabTale;
using strange.extensions.signal.api;
using UnityEngine.UI;
using TabTale.Audio;

using DevelopersToolBox;
using Parse;

public class ModalPopupAskForLives : BaseModalView, IBackButtonListener
{
	/// <summary>
	/// Fetched in the started handler, while CloseAskForLives uses it unchecked, so the started
	/// signal must fire before any close.
	/// </summary>
	private Animator animator;

	public AskForLivesView askForLivesView;

	public Text titleText;
	public Text connectDescText;
	public Text connectText;
	public Text selectAllText;
	public Text sendText;

	#region Strange

	[Inject]
	public AskForLivesPopupAnimationOutFinished askForLivesPopupAnimationOutFinished{ get; set; }

	[Inject]
	public AskForLivesPopupModalStarted askForLivesPopupModalStarted{ get; set; }

	[Inject]
	public SoundManager soundManager{ get; set; }

	[Inject]
	public ISyncService syncService{ get; set; }

	[Inject]
	public DeltaDNAEventsService analytics{ get; set; }

	#endregion

	/// <summary>
	/// Recomputed on every send from the popup's siblings.
	/// </summary>
	private bool fromOutOfLives;

	private void Translate()
	{
		titleText.text = GameLocalization.Get("askForLivesTitle");
		
		connectDescText.text = GameLocalization.Get("commonConnectDesc");
		
		connectText.text = GameLocalization.Get("connectText");
		
		selectAllText.text = GameLocalization.Get("commonSelectAll");
		
		sendText.text =  GameLocalization.Get("commonSend");
	}


	protected override void Awake()
	{
		base.Awake();

		Translate();
	}

	/// <summary>
	/// Both handlers are attached through the base class's listener hook and detached again in
	/// RemoveListeners and OnDestroy.
	/// </summary>
	protected override void AddListeners()
	{
		base.AddListeners();

		askForLivesPopupModalStarted.AddListener(OnAskForLivesPopupModalStarted);
		askForLivesPopupAnimationOutFinished.AddListener(OnAskForLivesPopupAnimationOutFinished);


	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();

		askForLivesPopupAnimationOutFinished.RemoveListener(OnAskForLivesPopupAnimationOutFinished);
		askForLivesPopupModalStarted.RemoveListener(OnAskForLivesPopupModalStarted);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		askForLivesPopupAnimationOutFinished.RemoveListener(OnAskForLivesPopupAnimationOutFinished);
		askForLivesPopupModalStarted.RemoveListener(OnAskForLivesPopupModalStarted);
	}
	#region IBackButtonListener implementation
	public void SubscribeToBackButtonEvent(){}
	public void UnSubscribeFromBackButtonEvent(){}
	
	public bool HandleBackButtonPress()
	{
		CloseAskForLives();

		return(true);
	}
	#endregion

	public void OnClickHandlerClose () 
	{
		CloseAskForLives();
	}
	
	public void OnClickHandlerSend () 
	{
		fromOutOfLives = false;

		// Needs a parent, and stops at the first child whose name contains "OutOfLivesPopup"; for
		// example, a sibling named "OutOfLivesPopup(Clone)" sets the flag.
		for (int i = 0; i < gameObject.transform.parent.childCount; i++) {
			if (gameObject.transform.parent.GetChild(i).gameObject.name.Contains("OutOfLivesPopup"))
			{
				fromOutOfLives = true;
				break;
			}
		}

		if (fromOutOfLives)
		{
			// Reports how many entries are selected and whether select-all is on.
			analytics.AskFriendsSendEvent(askForLivesView.NumOfSelectedInList(), askForLivesView.selectAllToggle.isOn);
		}
	}

	public void CloseAskForLives()
	{
		// The modal stays open here and closes once the out-finished signal is handled.
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
		animator.SetTrigger("AnimationOut");
		syncService.SyncData();
	}

	private void OnAskForLivesPopupModalStarted()
	{
		askForLivesView.CheckLoginAndShowleaderboard ();

		if (animator == null)
			animator = gameObject.GetComponent<Animator>();
		
		animator.SetTrigger("AnimationIn");
	}
	private void OnAskForLivesPopupAnimationOutFinished()
	{
		gameObject.GetComponent<AppModalView>().Close();
	}

}
