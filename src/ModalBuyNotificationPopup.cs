/*
 * Shows the outcome of a purchase and then closes itself. The started signal stores the result
 * code, group id and currency type, sets the status text and sets the AnimationIn trigger. When
 * the in-animation signal arrives, a six-second countdown starts. Update, the OK button or the
 * back button then sets AnimationOut. The out signal, which MapUIAnimEvents dispatches with the
 * stored result code and currency type, closes the AppModalView on this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System;

public class ModalBuyNotificationPopup : BaseModalView, IBackButtonListener
{
	public Text buyStatus;
	
	private Animator animator;
	
	/// <summary>
	/// Static, so every instance shares the same six-second duration.
	/// </summary>
	private static float countdownDuration = 6f;
	
	private string groupID = String.Empty;

	[HideInInspector]
	public BuyItemResultCode resultCode = BuyItemResultCode.Error;

	[HideInInspector]
	public string insufficientCurrencyType = String.Empty;

	/// <summary>
	/// A negative value means idle; Update only counts down while the value is above zero.
	/// </summary>
	private float countdownTimer = -1f;

	#region Injects
	[Inject]
	public BuyNotificationPopupStarted			buyNotificationPopupStarted
	{ get; set; }

	[Inject]
	public BuyNotificationPopupAnimationInFinished 		buyNotificationPopupAnimationInFinished
	{ get; set; }
	
	[Inject]
	public BuyNotificationPopupAnimationOutFinished 	buyNotificationPopupAnimationOutFinished
	{ get; set; }
	
	[Inject]
	public SoundManager soundManager
	{ get; set; }

	#endregion
	protected override void Awake()
	{
		base.Awake();
		
		buyNotificationPopupStarted.AddListener(OnShopNotificationPopupStarted);
	}
	
	protected override void Start()
	{
		base.Start();
		
		buyNotificationPopupAnimationInFinished.AddListener(OnBuyNotificationPopupAnimationInFinished);
		buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		buyNotificationPopupStarted.RemoveListener(OnShopNotificationPopupStarted);
		
		buyNotificationPopupAnimationInFinished.RemoveListener(OnBuyNotificationPopupAnimationInFinished);
		buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
	}


	#region On Click Handlers
	
	public void OnClickHandlerOkButton()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		ClosePopup();
	}

		#endregion

	#region IBackButtonListener implementation
	
	public void SubscribeToBackButtonEvent()
	{
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
	}
	
	public bool HandleBackButtonPress()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		ClosePopup();
		return true;
	}
	
	#endregion



	private void OnShopNotificationPopupStarted(BuyItemResultCode resultCode, string groupID, string currencyType)
	{
		this.resultCode 			= resultCode;
		this.groupID 				= groupID;
		this.insufficientCurrencyType 	= currencyType;
		
		// The Animator is only fetched here, so ClosePopup needs this handler to have run first.
		if (animator == null)
		{
			animator = gameObject.GetComponent<Animator>();
		}
		
		#region Messages for the demo
		// A FreeVideo group id shows fixed text and returns before the result code is looked at.
		if (groupID == "FreeVideo") 
		{
			buyStatus.text = "Coins reward!";
			
			animator.SetTrigger("AnimationIn");
			return;
		}
		#endregion

		// Each listed code maps to one localization key; a code that is not listed leaves
		// buyStatus with its previous text.
		switch(resultCode)
		{
		case BuyItemResultCode.Success:
			buyStatus.text = GameLocalization.Get("shopNotificationSuccess");
			break;
		case BuyItemResultCode.InsufficientCurrency:
			buyStatus.text = GameLocalization.Get("shopNotificationInsufficientCurrency");
			break;
		case BuyItemResultCode.Error:
			buyStatus.text = GameLocalization.Get("shopNotificationError");
			break;
		case BuyItemResultCode.InAppPurchaseFailed:
			buyStatus.text = GameLocalization.Get("shopNotificationInAppPurchaseFailed");
			break;
		case BuyItemResultCode.RestrictionsNotMet:
			buyStatus.text = GameLocalization.Get("shopNotificationRestrictionsNotMet");
			break;
		}
		
		animator.SetTrigger("AnimationIn");
	}
	
	private void OnBuyNotificationPopupAnimationInFinished()
	{
		countdownTimer = countdownDuration;
	}
	
	private void Update()
	{
		if (countdownTimer > 0f)
		{
			// Uses scaled time, so with timeScale at zero the countdown does not advance. At about
			// 0.0167 seconds per frame, six seconds cross below zero after roughly 360 frames.
			countdownTimer -= Time.deltaTime;
			
			if (countdownTimer < 0f)
			{
				ClosePopup();
			}
		}
	}
	
	private void ClosePopup()
	{
		animator.SetTrigger("AnimationOut");
	}
	
	private void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
	{
		// Closing relies on an AppModalView on the same GameObject.
		gameObject.GetComponent<AppModalView>().Close();
	}
}
