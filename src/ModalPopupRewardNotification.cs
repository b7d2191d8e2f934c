/*
 * Shows a popup telling the player they received one item, using localized title, description and
 * OK text. The popup plays its in-animation when rewardNotificationPopupModalStarted fires.
 * Tapping OK plays the out-animation, and when that animation's finished signal arrives the modal
 * closes. Listeners are added in Awake and Start and removed in OnDestroy, not in the AddListeners
 * and RemoveListeners overrides.
 */
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Plugins;


public class ModalPopupRewardNotification : GameView
{
	[Inject] public RewardNotificationPopupAnimationOutFinished rewardNotificationPopupAnimationOutFinished {get; set;}
	[Inject] public	RewardNotificationPopupModalStarted rewardNotificationPopupModalStarted {get; set;}
	[Inject] public SoundManager soundManager {get;set;}

	//Animations
	private Animator animator;

	//Text
	public Text title;
	public Text description;
	public Text okButton; 
	
	private void Translate()
	{
		title.text = GameLocalization.Get("rewardNotificationPopupTitle");
		// The count is fixed at one, placed in front of the localized item name.
		description.text = "1 " + GameLocalization.Get("itemShopTomTokenTitle");
		okButton.text = GameLocalization.Get("commonOk");
	}

	protected override void Awake()
	{
		base.Awake();
		Translate();
		rewardNotificationPopupModalStarted.AddListener(OnRewardNotificationPopupModalStarted);
	}

	protected override void Start()
	{
		rewardNotificationPopupAnimationOutFinished.AddListener(OnRewardNotificationPopupAnimationOutFinished);
	}

	protected override void AddListeners()
	{		
	}

	protected override void RemoveListeners()
	{
	}

	protected override void OnDestroy()
	{		
		base.OnDestroy();
		rewardNotificationPopupAnimationOutFinished.RemoveListener(OnRewardNotificationPopupAnimationOutFinished);
		rewardNotificationPopupModalStarted.RemoveListener(OnRewardNotificationPopupModalStarted);
	}

	public void OnClickHandlerClose()
	{
		// Relies on animator having been fetched when the modal-started signal fired.
		animator.SetTrigger("AnimationOut");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
	}

	private void OnRewardNotificationPopupModalStarted()
	{
		if (animator == null)
		{
			animator = gameObject.GetComponent<Animator>();
		}
		animator.SetTrigger("AnimationIn");
	}

	private void OnRewardNotificationPopupAnimationOutFinished()
	{		
	  // The modal closes only after the out-animation reports it has finished, so the close
	  // animation plays fully.
	  gameObject.GetComponent<AppModalView>().Close();
	}
}
