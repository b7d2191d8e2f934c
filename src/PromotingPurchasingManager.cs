/*
 * Decides when the promotional purchase popup opens on the map, which promotion it offers, and
 * which promotion buttons are visible. A level-carrying signal runs two gates. One gate shows a
 * starter-pack or super-discount popup once per game. The other shows a costume popup at most once
 * a day, on every second qualifying call. Purchase completion, shop or character-selection
 * closing, and the end of the promotion period re-evaluate the buttons. The static origin and
 * level index are shared state that the analytics calls here read.
 */
using UnityEngine;
using TabTale;
using System;

public class PromotingPurchasingManager : GameView
{
	[Inject]
	public PromotingPurchesPopupStarted promotingPurchesPopupStarted { get; set; }

	[Inject]
	public PromotionPurchasePeriodJustFinished promotionPurchasePeriodJustFinished { get; set; }

	[Inject]
	public ShowPromotingPurchesPanel showPromotingPurchesPanel { get; set; } 

	[Inject]
	public SocialStateModel socialStateModel { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

	[Inject]
	public ItemServices itemServices { get; set;} 

	[Inject]
	public GeneralServices generalServices { get; set;} 

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public SettingsStateModel settingsStateModel { get; set;}

	[Inject]
	public PromotionPurchaseComplete promotionPurchaseComplete { get; set;}

	[Inject]
	public DeltaDNAEventsService analytics { get; set; } 

	[Inject]
	public MapStateModel mapStateModel { get; set;}


	[Inject]
	public ShopClosedSignal shopClosedSignal { get; set; }

	[Inject]
	public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }

	[Inject]
	public ServerTime serverTime { get; set; }

	/// <summary>
	/// Level thresholds from config, defaulting to 0: the first gates the starter-pack or discount
	/// popup, the second gates the costume popup.
	/// </summary>
	private int spawnPoint_1;
	private int spawnPoint_2;	

	/// <summary>
	/// Static, so it is shared by every instance and readable through
	/// GetPromotingPurchesLevelIndex; OpenPromptPanel writes it once the active and once-per-game
	/// checks pass.
	/// </summary>
	private static int indexOfLevelPromotionShowed = 0;
	public static int GetPromotingPurchesLevelIndex{ get {return indexOfLevelPromotionShowed;} }


	/// <summary>
	/// Parsed once in Start; the popup methods parse the same config keys again to get their
	/// analytics date strings.
	/// </summary>
	private DateTime startTime, endTime;

    // Origins
    public enum Origin
    {
        /// <summary>
        /// Sent to analytics as its ToString name, so renaming a member changes the reported origin
        /// text.
        /// </summary>
        NONE,
		SHOP,
		POP_UP,
		GENERIC,
		MAP_BUTTON,
		CHARACTER_SELECT
    }


	/// <summary>
	/// Static and last-writer-wins: automatic popups set GENERIC, button clicks set MAP_BUTTON, and
	/// SalesPopUpImpression reports whichever value is current.
	/// </summary>
	public static Origin origins = Origin.NONE;

    /// <summary>
    /// Toggled only by SetupPromotionButtons.
    /// </summary>
    public GameObject starterPackButton;
    public GameObject superDiscountButton;
    public GameObject costumesButton;

    /// <summary>
    /// Stays -1 until ManagePromotionButtons sets it, and anything below 3 keeps every promotion
    /// button hidden.
    /// </summary>
    private int levelIndex = -1;

	protected override void Awake ()
	{
		base.Awake ();
        levelIndex = -1;
    }

	protected override void Start()
	{
		base.Start();

		// Thresholds are read before the listeners are added, so the first signal is compared
		// against config values rather than zeros.
		GetSpawnPoints();

		// set promotion period
		startTime = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty));
		endTime = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty));

		// Both handlers hang on the same signal, so one dispatch with a level runs the
		// once-per-game check and then the costume check, and can queue both popups.
		showPromotingPurchesPanel.AddListener(OpenPromptPanel);
		showPromotingPurchesPanel.AddListener(ShowPromptCostume);
		promotionPurchaseComplete.AddListener(OnPromotionPurchaseComplete);
		shopClosedSignal.AddListener(OnShopClosed);
		characterSelectionClosedSignal.AddListener(OnShopClosed);

        // Uses whatever levelIndex holds at this point; if ManagePromotionButtons has not run yet
        // it is -1, so all buttons start hidden.
        SetupPromotionButtons();

        // dealing with time left
        if (generalServices.IsPurchasePromotionActive())
        {
            // The end-of-period watcher only starts if the promotion is already active when Start
            // runs.
            StartCoroutine(UpdateTimeLeftCoro());
        }

	}

	protected override void OnEnable()
	{
        base.OnEnable();
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Removes exactly the listeners that Start added, so a destroyed view receives no more
		// signals.
		showPromotingPurchesPanel.RemoveListener(OpenPromptPanel);
		showPromotingPurchesPanel.RemoveListener(ShowPromptCostume);
		promotionPurchaseComplete.RemoveListener(OnPromotionPurchaseComplete);
		shopClosedSignal.RemoveListener(OnShopClosed);
		characterSelectionClosedSignal.RemoveListener(OnShopClosed);
    }
	
	private void GetSpawnPoints()
	{
		spawnPoint_1 = generalParametersConfigModel.GetInt("PromotingPurchaseSpownPoint_1", 0);
		spawnPoint_2 = generalParametersConfigModel.GetInt("PromotingPurchaseSpownPoint_2", 0);
	}

	private void OpenPromptPanel(int value) 
	{
		if (!generalServices.IsPurchasePromotionActive())
		{
			return;
		}

		// Once ShowPrompt has set the shown-once flag, every later dispatch stops here.
		if (mapStateModel.ShowPromotingPurchasOnePerGame())
		{
			return;
		}

		// The level is recorded before the threshold test, so a level below spawnPoint_1 is still
		// stored as the index.
		indexOfLevelPromotionShowed = 0;
		indexOfLevelPromotionShowed = value;
		origins = Origin.GENERIC;

		// Uses >= rather than ==: with spawnPoint_1 = 5, level 4 does nothing and level 5 or any
		// later level opens the prompt, until the once flag is set.
		if (value >= spawnPoint_1) 
		{
			ShowPrompt();
		}

	}

	private void ShowPrompt()
	{ 
		// The flag is set first, so any further dispatch is turned away by OpenPromptPanel's
		// once-per-game check.
		mapStateModel.SetPromotingPurchasIsShowedOnce(true);

		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromotingPurchasingPanel"), true);

	    string startDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty)).ToLongDateString();
	    string endDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty)).ToLongDateString();

        // Same eligibility rule that SetupPromotionButtons uses: eligible players get
        // SUPERDISCOUNT, others get SUPERSIZED_STARTER_PACK.
        if (settingsStateModel.EligibleForPromotion())
        {
            promotingPurchesPopupStarted.Dispatch(ModalPopupPromotingPurches.PromotingType.SUPERDISCOUNT);

		    analytics.SalesPopUpImpression(startDate, endDate, "SUPERDISCOUNT", origins.ToString());
        }
        else
        {
            promotingPurchesPopupStarted.Dispatch(ModalPopupPromotingPurches.PromotingType.SUPERSIZED_STARTER_PACK);

            analytics.SalesPopUpImpression(startDate, endDate, "SUPERSIZED_STARTER_PACK", origins.ToString());
        }
	}


	// costume purchasing
	private void ShowPromptCostume(int value) 
	{
		// Set before any check, so even a call that returns early overwrites a MAP_BUTTON origin
		// with GENERIC.
		origins = Origin.GENERIC;

		if (value >= spawnPoint_2) 
		{


			if (!generalServices.IsPurchasePromotionActive())
				return;



			// Compares the server's local day-of-year, so the costume popup opens at most once per
			// day.
			if (mapStateModel.isPromotionCostumeShownToday(serverTime.GetLocalTime().DayOfYear))
				return;

			if (itemServices.HasAllCostumesInInventory())
				return;

			// While the counter is below 1, a qualifying call only increments it. Starting from 0,
			// the first qualifying level moves it to 1 and the next qualifying level shows the
			// panel and resets it.
			if (mapStateModel.getPromotionCostumeCallCounter() < 1)
			{
				mapStateModel.incPromotionCostumeCallCounter();
				return;
			}


			string startDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty)).ToLongDateString();
			string endDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty)).ToLongDateString();

			// Today is marked and the counter reset before the panel opens, so a re-entrant
			// dispatch on the same day returns at the day check.
			mapStateModel.setDayPromotionCostumeShown(serverTime.GetLocalTime().DayOfYear);
			mapStateModel.resetPromotionCostumeCallCounter();
			// show the panel
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromotingPurchasingPanel"), true);


			promotingPurchesPopupStarted.Dispatch(ModalPopupPromotingPurches.PromotingType.COSTUMEAVALANCHE);
			analytics.SalesPopUpImpression(startDate, endDate, "COSTUMEAVALANCHE", origins.ToString());


		}
	}

	/// <summary>
	/// Button handlers skip every threshold, active and once-per-day gate; they log the map-button
	/// tap and an impression, then open the popup masked.
	/// </summary>
	public void OnClickHandlerOpenStarterPackPopup()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);

	    string startDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty)).ToLongDateString();
	    string endDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty)).ToLongDateString();

		origins = Origin.MAP_BUTTON;
		analytics.SalesMapButton(startDate, endDate, "SUPERSIZED_STARTER_PACK");
	    analytics.SalesPopUpImpression(startDate, endDate, "SUPERSIZED_STARTER_PACK", origins.ToString());

		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromotingPurchasingPanel", IModalMaskType.Masked), true, true);

		promotingPurchesPopupStarted.Dispatch(ModalPopupPromotingPurches.PromotingType.SUPERSIZED_STARTER_PACK);

	}

	public void OnClickHandlerOpenSuperDiscountPopup()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);

		origins = Origin.MAP_BUTTON;

	    string startDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty)).ToLongDateString();
	    string endDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty)).ToLongDateString();

        analytics.SalesMapButton(startDate, endDate, "SUPERDISCOUNT");
	    analytics.SalesPopUpImpression(startDate, endDate, "SUPERDISCOUNT", origins.ToString());

		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromotingPurchasingPanel", IModalMaskType.Masked), true, true);

		promotingPurchesPopupStarted.Dispatch(ModalPopupPromotingPurches.PromotingType.SUPERDISCOUNT);

    }

	public void OnClickHandlerOpenCostumesPopup()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap);

		origins = Origin.MAP_BUTTON;

		string startDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty)).ToLongDateString();
		string endDate = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty)).ToLongDateString();

		analytics.SalesMapButton(startDate, endDate, "COSTUMEAVALANCHE");
		analytics.SalesPopUpImpression(startDate, endDate, "COSTUMEAVALANCHE", origins.ToString());

		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromotingPurchasingPanel", IModalMaskType.Masked), true, true);

		promotingPurchesPopupStarted.Dispatch(ModalPopupPromotingPurches.PromotingType.COSTUMEAVALANCHE);
    }

	/// <summary>
	/// Re-evaluates button visibility after a promotion purchase completes.
	/// </summary>
	private void OnPromotionPurchaseComplete()
	{
        SetupPromotionButtons();
    }

    /// <summary>
    /// Also bound to character selection closing; both closings re-evaluate the buttons.
    /// </summary>
    private void OnShopClosed()
    {
        SetupPromotionButtons();
    }

	private void SetupPromotionButtons()
	{
        // Example: levelIndex 2 hides all three buttons even while the promotion is active; from 3
        // up, eligibility and inventory decide.
        if (levelIndex >= 3 && generalServices.IsPurchasePromotionActive())
        {
            // Exactly one of the starter-pack and discount buttons is visible, mirroring the popup
            // choice in ShowPrompt.
            if (settingsStateModel.EligibleForPromotion())
            {
                starterPackButton.SetActive(false);
                superDiscountButton.SetActive(true);
            }
            else
            {
                starterPackButton.SetActive(true);
                superDiscountButton.SetActive(false);
            }

            // check if player alreay had costumes
            if (itemServices.HasAllCostumesInInventory())
            {
                costumesButton.SetActive(false);
            }
            else
            {
                costumesButton.SetActive(true);
            }
        }
        else
        {
            starterPackButton.SetActive(false);
            superDiscountButton.SetActive(false);
            costumesButton.SetActive(false);
        }
    }

	/// <summary>
	/// Only stores the level; the buttons change at the next SetupPromotionButtons call (Start,
	/// purchase completion, a shop or selection closing, or the end of the promotion).
	/// </summary>
	public void ManagePromotionButtons(int levelIndex)
	{
        this.levelIndex = levelIndex;
    }

	// coroutine watching for the end of the promotion period
	private System.Collections.IEnumerator UpdateTimeLeftCoro()
	{
		// Polls once per second and leaves the loop at the first check after the promotion ends;
		// it then announces the end and hides the buttons.
		while (generalServices.IsPurchasePromotionActive())
		{
			// check happens each second
			yield return new WaitForSeconds(1.0f);
		}

		if (!generalServices.IsPurchasePromotionActive())
		{
			promotionPurchasePeriodJustFinished.Dispatch();
			SetupPromotionButtons();
		}
	}
}
