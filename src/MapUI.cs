/*
 * Runs the world-map screen. On Awake it localizes labels, stacks the hill prefabs, gathers their
 * level stations into allLevels and styles each station from saved level progress: stars, button
 * sprite, whether it can be clicked, and any unlock gift box. It then places the garfiled marker.
 * Start swaps the pooled popups, registers signal listeners (OnDestroy removes them), scrolls to
 * the level the player returned from, replays that level's star effect and, one second later,
 * dispatches the prompt panels and star achievements. Click handlers open popups by adding a modal
 * handle and then dispatching the matching started signal. lastFoundLevel, found while resolving
 * levels, gates the tutorial, shop and energy behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapUI : GameView {
    /// <summary>
    /// Index of the first station with zero stars, or of the first starred station at index 199 or
    /// above; stays -1 when neither exists. ResolveAllLevels only writes it while it is negative,
    /// so Awake resets it before resolving.
    /// </summary>
    private int lastFoundLevel = -1;
    /// <summary>
    /// Awake already calls itemServices.Init, so injection must have filled these properties before
    /// Awake runs.
    /// </summary>
    [Inject]
    public PreLevelPopupModalStarted preLevelPopupModalStarted { get; set; }

    [Inject]
    public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }

    [Inject]
    public GetMoreLivesPopupModalStarted getMoreLivesPopupModalStarted { get; set; }

    [Inject]
    public ShopModalStarted shopModalStarted { get; set; }

    [Inject]
    public MessagesPopupModalStarted messagesPopupModalStarted { get; set; }

    [Inject]
    public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }

    [Inject]
    public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }

    [Inject]
    public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }

    [Inject]
    public OpenPreLevelPopup openPreLevelPopup { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public ProgressStateModel progressStateModel { get; set; }

    [Inject]
    public MatchStateModel matchStateModel { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public LevelConfigModel levelConfigModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public ShowPromptPanel showPromptPanel { get; set; }

    [Inject]
    public ShowRateUsPanel showRateUsPanel { get; set; }

    [Inject]
    public EnergySystemService energySystemService { get; set; }

    [Inject]
    public NewStuffUnlocked newStuffUnlocked { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

    [Inject]
    public IRewardedAds rewardedAds { get; set; }

    [Inject]
    public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

    [Inject]
    public ServerTime serverTime { get; set; }

    [Inject]
    public RewardNotificationPopupModalStarted rewardNotificationPopupModalStarted { get; set; }

    [Inject]
    public EnergyRestoredPopupModalStarted energyRestoredPopupModalStarted { get; set; }

    [Inject]
    public ISocialSync socialSync { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public EventModalRequested eventModalRequested { get; set; }

    [Inject]
    public AchievementManager achievementManager { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public QuitAppModalOpen quitAppModalOpen { get; set; }

    [Inject]
    public QuitAppModalStarted quitAppModalStarted { get; set; }

    [Inject]
    public RequestsManager requestsManager { get; set; }

    [Inject]
    public FinishTutorialMapStep finishTutorialMapStep { get; set; }

    [Inject]
    public ObjectPool objectPool { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }

    [Inject]
    public PromptModalStarted promptModalStarted { get; set; }

    [Inject]
    public ShopOpenedSignal shopOpenedSignal { get; set; }

    [Inject]
    public ShopClosedSignal shopClosedSignal { get; set; }

    [Inject]
    public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }

    [Inject]
    public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    [Inject]
    public ISocialService socialService { get; set; }

    [Inject]
    public IBillingService billingService { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }

    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfig { get; set; }

    [Inject]
    public LevelTogglePause levelTogglePause { get; set; }

    [Inject]
    public PromotingPurchesPopupStarted promotingPurchesPopupStarted { get; set; }

    [Inject]
    public ShowPromotingPurchesPanel showPromotingPurchesPanel { get; set; }

    [Inject]
    public ShowChristmasCostumesPopUp showChristmasCostumesPopUp { get; set; }

    /// <summary>
    /// These three managers receive lastFoundLevel once in Start, and only when it is 0 or more.
    /// </summary>
    public TutorialMapUI tutorialMap;
    public PromotingPurchasingManager promotionManager;
    public ChristmasCostumesPopUpManager campaignManager;

    public GameObject hud;

    public Image winDebugButtonImage;

    public GameObject askForLifeDebugButton;
    public GameObject spendHeartDebugButton;
    public GameObject maxheartsDebugButton;

    public ScrollRect scrollRect;

    public RectTransform mapRect;

    public GameObject getMoneyButton;

    /// <summary>
    /// Moved next to the first unfinished level's station by UpdateGarfieledPositionOnMap.
    /// </summary>
    public GameObject garfiled;

    public Image mysteryBoxShopNotifImage;
    public Image christmasMysteryBoxShopNotifImage;

    public Sprite starOn;
    public Sprite starOff;
    public Sprite vanquishedLevelSprite;
    public Sprite currentLevelSprite;
    public Sprite disabledLevelSprite;

    public GameObject starsEffectMapPrefab;

    public Animator energyHudAnimator;

    public Camera mapCamera;
    public Camera hudCamera;

    /// <summary>
    /// FillMapStars scales each earned star to 1.5 times; stars not earned go back to Vector3.one.
    /// </summary>
    private Vector3 scaleUpFiftyPct = new Vector3(1.5f, 1.5f, 1.5f);
    private Vector3 scaleUpTwentyPct = new Vector3(1.2f, 1.2f, 1.2f);

    /// <summary>
    /// Snapshot of each station's interactable state, keyed by levelindex, taken when debug win
    /// mode is turned on and replayed when it is turned off.
    /// </summary>
    private Dictionary<int, bool> levelsButtonInteractableStatus = new Dictionary<int, bool>();

    /// <summary>
    /// Scratch value written by ResolveAllLevels for each station. UnlockAllLevelsBeforeThis
    /// declares its own local with the same name.
    /// </summary>
    private string levelName;

    public GameObject energy;

    public GameObject settingsAndMessageParent;

    /// <summary>
    /// The "Default" map config. levelNames is indexed by a station's levelindex, and unlocks maps
    /// a level name to a gift group id.
    /// </summary>
    private MapConfigData mapConfigData;

    public List<GameObject> mapPrefabs;
    /// <summary>
    /// Rebuilt by GenerateMap in prefab order; Update turns each entry on or off by scroll
    /// position.
    /// </summary>
    public List<GameObject> instancedHills;

    public GameObject mapModelParent;

    /// <summary>
    /// Filled through SetLevelNumbers while the hills are generated; nothing else in this class
    /// adds to it. Code below indexes it by level index, so its order must match levelindex.
    /// </summary>
    private List<GameObject> allLevels = new List<GameObject>();

    private bool winDebugEnabled;

    /// <summary>
    /// True while ToggleSoundState has muted the music layer; the next call unmutes it and clears
    /// the flag.
    /// </summary>
    private bool soundWasON = false;

    // Here, put gameView's (or scene's) texts ids
    public Text dailyVideoButtonText;
    public Text shopButtonText;
    public Text characterSelectionButtonText;
    public Text energyFullText;
    public Text eventButtonText;

    // Xmas costume Pop up prefab
    public Text costumeTitleText;
    public Text costumeSubText;

    //Super Sized popup prefab
    public Text superSizedTitleText;
    public Text superSizedSubText;

    // Super discount descritpion text
    public Text superDiscountTitleText;
    public Text superDiscountSubText;


    // Xmas costume Promotion
    public Text christmasCostumeTitleText;
    public Text christmasCostumeSubText;

    /// <summary>
    /// Sum of stars over every station, recomputed by each ResolveAllLevels pass and read by
    /// SendAchievementData.
    /// </summary>
    private int totalInGameEarnedStars = 0;
    /// <summary>
    /// Set when the app loses focus with energy not full, so that the full-energy popup is shown
    /// once on return.
    /// </summary>
    private bool shouldReportFullEnergy = false;

    /// <summary>
    /// Must run before anything shows: the text fields are scene references and get their localized
    /// strings by key.
    /// </summary>
    private void Translate() {
        dailyVideoButtonText.text = GameLocalization.Get("mapDailyVideoButton");
        shopButtonText.text = GameLocalization.Get("mapShopButton");
        characterSelectionButtonText.text = GameLocalization.Get("commonMeLabel");
        energyFullText.text = GameLocalization.Get("mapEnergyFull");
        eventButtonText.text = GameLocalization.Get("eventMapHUDTitle");

        costumeTitleText.text = GameLocalization.Get("promotionAllCostumesTitle");
        costumeSubText.text = GameLocalization.Get("promotionAllCostumesSubtitle");

        superSizedTitleText.text = GameLocalization.Get("promotionSupersizedTitle");
        superSizedSubText.text = GameLocalization.Get("promotionSupersizedSubTitle");

        superDiscountTitleText.text = GameLocalization.Get("promotionSuperdiscountTitleMapText");
        superDiscountSubText.text = GameLocalization.Get("promotionSuperdiscountsubMapText");

        christmasCostumeTitleText.text = GameLocalization.Get("christmasCostumeTitleMapText");
        christmasCostumeSubText.text = GameLocalization.Get("christmasCostumeSubMapText");
    }

    /// <summary>
    /// The order matters. GenerateMap fills allLevels, ResolveAllLevels reads allLevels to style
    /// stations and find lastFoundLevel, and UpdateGarfieledPositionOnMap indexes allLevels.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        Translate();

        //init item service
        itemServices.Init();

        // Needed because ResolveAllLevels only assigns lastFoundLevel while it is still negative.
        lastFoundLevel = -1;
        GenerateMap();
        ResolveAllLevels();
        UpdateGarfieledPositionOnMap();
    }
        
    protected override void Start() {
        base.Start();

        // Restarts music on the music layer with the map track; the final true argument is passed
        // to PlaySound.
        soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.MusicMenu, SoundLayer.Music, true);

        // Releases the pooled popups used in levels, then pools one instance of each map popup
        // that is not already pooled, so no map popup is pooled twice.
        foreach(string modalityName in GameDefinitions.modalityPopupsForPoolLevel) {
            objectPool.RemoveFromPool(modalityName);
        }
        foreach (string modalityName in GameDefinitions.modalityPopupsForPoolMap) {          
            if (!objectPool.IsInPool(modalityName)) {
                objectPool.AddToPool(modalityName, 1);
            }
        }

        RefreshScoreDataOnSceneLoad();

        winDebugEnabled = false;

        // Reloaded here because ScrollMapOnCurrentLevelButton and PlayStarsEffectOnMap both index
        // mapConfigData.levelNames.
        mapConfigData = mapConfigModel.GetMapConfigById("Default");

        // Each listener added here is removed in OnDestroy. RestorePurchase also removes its own
        // listener after the first click.
        openPreLevelPopup.AddListener(OnOpenPreLevelPopup);
        energyChargeCompleteSignal.AddListener(OnEnergyChargeCompleteSignal);
        modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
        shopOpenedSignal.AddListener(OnShopOpenedSignal);
        shopClosedSignal.AddListener(OnShopClosedSignal);
        characterSelectionOpenedSignal.AddListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
        currencyStateChanged.AddListener(OnCurrencyChanged);
        quitAppModalOpen.AddListener(OnOpenQuitAppPopup);

        restorePurchaseClicked.AddListener(RestorePurchase);

        levelTogglePause.AddListener(OnLevelTogglePause);

        // Both this call and PlayStarsEffectOnMap resolve the same return level through
        // GetReturnLevelIndex.
        ScrollMapOnCurrentLevelButton();

        CheckIfVideoIsAvailable();

        CheckRestorePurchases();

        PlayStarsEffectOnMap();

        // When every station is starred and none is at index 199 or above, lastFoundLevel stays -1
        // and these managers are not called.
        if (lastFoundLevel >= 0) {
            tutorialMap.ManageTutorialUI(lastFoundLevel);
            promotionManager.ManagePromotionButtons(lastFoundLevel);
            campaignManager.ManageChristmasButton(lastFoundLevel);
        }


        // Prompts wait one second so that the scroll and star effect have started first.
        StartCoroutine(WaitToShowPromptScreens(1f));

        // The player pref is checked here and again inside the called method; only a stored value
        // of 1 gets past this check.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) {
            CheckRewardsAfterLogingToFbAndOpenPrompt();
        }


        // The two notification images are mutually exclusive. The seasonal one is shown while the
        // campaign promotion is active, the regular one otherwise, and neither is shown when the
        // mystery box is unaffordable or not yet unlocked.
        christmasMysteryBoxShopNotifImage.gameObject.SetActive(IsMysteryBoxAvailableInShop() && generalServices.IsCampaignPromotionActive(true));
        mysteryBoxShopNotifImage.gameObject.SetActive(IsMysteryBoxAvailableInShop() && !generalServices.IsCampaignPromotionActive(true));


        // The event-mode flag is consumed: it is cleared after one dispatch, so the event modal
        // opens on one map load only.
        if (EventModeGlobalVars.isLevelEventMode) {
            eventModalRequested.Dispatch();
            EventModeGlobalVars.isLevelEventMode = false;
        }

        if (Debug.isDebugBuild) {
            ShowDebugButtons();
        }

        // Energy HUD is hidden while lastFoundLevel is below EnergyEnabledAfterLevel minus 1. With
        // the parameter at 5 it is hidden for values up to 3 and shown from 4. With the default 0
        // the threshold is -1, so it is always shown.
        if(lastFoundLevel < generalParameterConfig.GetInt("EnergyEnabledAfterLevel", 0) - 1) {
            energy.SetActive(false);
        }
        else {
            energy.SetActive(true);
        }
        // When the energy HUD is hidden, the settings and messages group moves into its place.
        if (!energy.activeSelf) {
            settingsAndMessageParent.transform.position = energy.transform.position;
        }
    }

    //for try to minimize UI CAMERA RENDER CALLS
    private void Update()
    {
        // The content rect moves opposite to the scroll, so the negated local y is the current
        // scroll offset in map units.
        float mapRectPositionInCamera = -mapRect.localPosition.y;

        for (int i = 0; i < instancedHills.Count; i++)
        {
            float hillOriginHeight = instancedHills[i].transform.localPosition.y;
            MapPrefabElement mapPrefab = instancedHills[i].transform.GetComponent<MapPrefabElement>();
            // A hill stays active while the window from the offset to the offset plus 2048
            // overlaps its span from origin to origin plus height plus 900. For a hill at 1000
            // with height 3000, that holds for offsets above -1048 and below 4900.
            if (mapRectPositionInCamera < hillOriginHeight + mapPrefab.height + 900 && mapRectPositionInCamera + 2048f > hillOriginHeight)
            {
                if (!instancedHills[i].activeInHierarchy)
                {
                    instancedHills[i].SetActive(true);
                }
            }
            else
            {
                if (instancedHills[i].activeInHierarchy)
                {
                    instancedHills[i].SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// Waits 0.1 seconds so that the pop sound follows the start of the star particles.
    /// </summary>
    private IEnumerator PlayStarPopSound() {

        yield return new WaitForSeconds(0.1f);
        soundManager.PlaySound(CustomSoundMapping.Map.MapStarsAnimation, SoundLayer.Main);

    }

    /// <summary>
    /// Hills are stacked upward from -100. Each hill sits at the running height plus its own
    /// heightOffset, and its z steps by -1 per hill. With heights 3000 then 2500, the second hill's
    /// base is 2900 plus its offset. The counter returned by SetLevelNumbers seeds the next hill's
    /// numbering.
    /// </summary>
    public void GenerateMap() {
        float hillHeight = -100f;
        int levelCounter = 0;
        instancedHills = new List<GameObject>();
        for (int i = 0; i < mapPrefabs.Count; i++) {
            GameObject instance =
                Instantiate(mapPrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
            instancedHills.Add(instance);
            MapPrefabElement mapPrefab = instance.transform.GetComponent<MapPrefabElement>();
            instance.transform.SetParent(mapModelParent.transform);
            instance.transform.localScale = Vector3.one;
            instance.transform.localEulerAngles = Vector3.zero;
            instance.transform.localPosition = new Vector3(0, hillHeight + mapPrefab.heightOffset, -1*i);
            hillHeight += mapPrefab.height;
            levelCounter = mapPrefab.SetLevelNumbers(levelCounter, allLevels);
        }
    }

    private void ScrollMapOnCurrentLevelButton() {
        // Fixed map and view heights in map units. currentLevelHeight stays 0 when no station
        // matches the return index.
        float totalMapHeight = 36330f;
        float cameraHeight = 2048f;
        float currentLevelHeight = 0f;
        int reverseLevelIndex = GetReturnLevelIndex();
        foreach (GameObject level in allLevels) {
            if (reverseLevelIndex == level.GetComponent<LevelStation>().levelindex) {
                // A station's height is its rect's bottom edge plus its parent hill's local y,
                // both in map units.
                currentLevelHeight = level.GetComponent<RectTransform>().offsetMin.y + level.transform.parent.localPosition.y;
                break;
            }
        }

        float verticalNormalizedPos = (currentLevelHeight) / totalMapHeight;
        float halfCameraHeightOnTotalMapHeightNormalized = (cameraHeight / totalMapHeight) / 2f;

        // The integer division here and the float division below differ for odd counts. With 201
        // names, delta uses 100 while the divisor is 100.5.
        int delta = (reverseLevelIndex - (mapConfigData.levelNames.Count / 2));
        // Shifts the target by up to half a view, in proportion to distance from the middle level.
        // With 200 names and index 150: half view = 2048/36330/2 ≈ 0.0282, so the offset is 0.0282
        // × 50 / 100 ≈ 0.0141.
        float deltaOffset =
            (halfCameraHeightOnTotalMapHeightNormalized * delta) / (mapConfigData.levelNames.Count / 2f);

        // The last five levels pin the view to the top, and indices below 4 pin it to the bottom.
        // That includes -1, when there is no return level.
        if (reverseLevelIndex >= mapConfigData.levelNames.Count - 5 && reverseLevelIndex <= mapConfigData.levelNames.Count - 1) {
            verticalNormalizedPos = 1f;
        }
        else if (reverseLevelIndex < 4) {
            verticalNormalizedPos = 0f;
        }
        else {
            verticalNormalizedPos += deltaOffset;
        }

        scrollRect.verticalNormalizedPosition = verticalNormalizedPos;
    }

    private void ShowDebugButtons() {
        winDebugButtonImage.gameObject.SetActive(true);
        spendHeartDebugButton.SetActive(true);
        maxheartsDebugButton.SetActive(true);
    }

    /// <summary>
    /// The three panel checks are independent, and each passes maxLevelIndex, which is read once
    /// after the delay. The achievements are sent last, using the star total from Awake.
    /// </summary>
    IEnumerator WaitToShowPromptScreens(float delay) {
        yield return new WaitForSeconds(delay);

        int maxLevelIndex = progressStateModel.GetMaxLevel();

        // make sure that we call the correct prompt, at every prompt lvl only one of them will be called
        // FB -- Ads -- TCM and for the rest of the levs no prompts
        if (!mapStateModel.FBShowedAtLevel(maxLevelIndex)) {
            DevDebug.Log(">>>  FBShowedAtLevel.....");
            showPromptPanel.Dispatch(maxLevelIndex);
        }

        if (!mapStateModel.PromotingPurchasingShowedAtLevel(maxLevelIndex)) {
            DevDebug.Log(">>>  RateUsShowedAtLevel.....");
            showPromotingPurchesPanel.Dispatch(maxLevelIndex);
        }

        if (!mapStateModel.RateUsShowedAtLevel(maxLevelIndex)) {
            DevDebug.Log(">>>  PromotingPurchasingShowedAtLevel.....");
            showRateUsPanel.Dispatch(maxLevelIndex);
        }

        if (generalServices.IsCampaignPromotionActive()) {
            showChristmasCostumesPopUp.Dispatch();
        }

        SendAchievementData();
    }

    /// <summary>
    /// Thresholds are cumulative. A total of 250 stars completes the first two achievements, and
    /// 300 or more completes all three. They are checked again on every map load.
    /// </summary>
    private void SendAchievementData() {
        if (totalInGameEarnedStars >= 100) {
            achievementManager.Complete("So_Shiny");
        }
        if (totalInGameEarnedStars >= 200) {
            achievementManager.Complete("Shining_Bright");
        }
        if (totalInGameEarnedStars >= 300) {
            achievementManager.Complete("Star_Hoarder");
        }
    }

    /// <summary>
    /// Walks stations in allLevels order. Each button depends on the previous station's stars,
    /// which start at the sentinel -1, so the first station is always open. Stars 3, 2, 0, 0 give
    /// vanquished, vanquished, current and disabled. A starred station is always vanquished, even
    /// after a zero-star one.
    /// </summary>
    private void ResolveAllLevels() {
        totalInGameEarnedStars = 0;
        int lastLevelStars = -1;
        for (int i = 0; i < allLevels.Count; i++) {
            LevelStation levelStation = allLevels[i].GetComponent<LevelStation>();

            levelStation.SetMapUI(this);

            mapConfigData = mapConfigModel.GetMapConfigById("Default");
            levelName = mapConfigData.levelNames[levelStation.levelindex];

            GameElementData starsState = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
            int currentLevelEarnedStars = starsState.value;

            totalInGameEarnedStars += currentLevelEarnedStars;

            if (lastFoundLevel < 0) {
                // A starred station at index 199 or above also counts as found, so a player who
                // finished everything through that index gets 199 rather than -1.
                if (currentLevelEarnedStars == 0 || (currentLevelEarnedStars > 0 && levelStation.levelindex >= 199)) {
                    lastFoundLevel = levelStation.levelindex;
                }
            }

            FillMapStars(levelStation, currentLevelEarnedStars);

            if (currentLevelEarnedStars > 0) {
                levelStation.button.image.sprite = vanquishedLevelSprite;
                levelStation.button.interactable = true;
            }
            else if (currentLevelEarnedStars == 0 && (lastLevelStars > 0 || lastLevelStars == -1)) {
                levelStation.button.image.sprite = currentLevelSprite;
                levelStation.button.interactable = true;
            }
            else {
                levelStation.button.image.sprite = disabledLevelSprite;
                levelStation.button.interactable = false;
            }

            // Stations with a configured gift that is still locked get a fresh gift box from
            // Resources. Its click handler captures this iteration's levelStation, a loop-body
            // local, so each box opens its own station.
            string unlockGiftGroupId = string.Empty;
            if (mapConfigData.unlocks.TryGetValue(levelName, out unlockGiftGroupId)) {
                if (!mapStateModel.ItemIsUnlocked(unlockGiftGroupId)) {
                    UnityEngine.Object tmpUnlockGiftBox = Resources.Load("Prefabs/UnlockGiftBox");
                    GameObject unlockGiftBox = Instantiate(tmpUnlockGiftBox) as GameObject;
                    levelStation.unlockGiftGroupId = unlockGiftGroupId;
                    unlockGiftBox.GetComponent<Button>().onClick.AddListener(() => OnClickHandlerUnlockGiftBox(levelStation));
                    unlockGiftBox.transform.parent = levelStation.unlockGiftBoxSpawnPoint.transform;
                    unlockGiftBox.transform.localPosition = Vector3.zero;
                    unlockGiftBox.transform.localScale = Vector3.one;
                    // The box can only be clicked once the previous station has at least one star.
                    // The first station, with sentinel -1, never can.
                    unlockGiftBox.GetComponent<Button>().interactable = (lastLevelStars >= 1) ? true : false;
                    levelStation.unlockGiftBox = unlockGiftBox;
                }
                else if (levelStation.unlockGiftBoxSpawnPoint.transform.childCount > 0) {
                    Destroy(levelStation.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
                }
            }

            lastLevelStars = currentLevelEarnedStars;
        }

        // After the loop, if the level named at the last station's position has stars, a child
        // named MoreLevelsText on the top hill is shown when it exists.
        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        levelName = mapConfigData.levelNames[allLevels.Count - 1];

        GameElementData starsState2 = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
        int currentLevelEarnedStars2 = starsState2.value;

        if (currentLevelEarnedStars2 > 0) {
            Transform moreLevelsText = instancedHills[instancedHills.Count - 1].transform.FindChild("MoreLevelsText");

            if (null != moreLevelsText) {
                moreLevelsText.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateGarfieledPositionOnMap() {
        // The character stands at the first level not yet won (the one after the last finished
        // level, level 1 when none); the index is capped at 200, so allLevels must hold at least
        // 200 stations.
        int firstLockLevelIndex = mapStateModel.IndexOfLastLevelFinish() + 1;
        if (firstLockLevelIndex > 200) {
            firstLockLevelIndex = 200;
        }
        Transform lastNormalLevelTransform = allLevels[firstLockLevelIndex - 1].transform;
        garfiled.transform.position = lastNormalLevelTransform.position + new Vector3(0.4f, -0.3f, 0);
    }

    /// <summary>
    /// Star k is lit and scaled by 1.5 when the count is at least k. For 2 stars, stars one and two
    /// are lit and enlarged, star three is off at normal scale, the container is shown and the
    /// three-star lights are hidden. A count of 0 hides the whole container.
    /// </summary>
    private void FillMapStars(LevelStation levelStation, int currentLevelEarnedStars) {
        levelStation.star1.sprite = (currentLevelEarnedStars >= 1) ? starOn : starOff;
        levelStation.star2.sprite = (currentLevelEarnedStars >= 2) ? starOn : starOff;
        levelStation.star3.sprite = (currentLevelEarnedStars >= 3) ? starOn : starOff;
        levelStation.star1.gameObject.transform.localScale = (currentLevelEarnedStars >= 1) ? scaleUpFiftyPct : Vector3.one;
        levelStation.star2.gameObject.transform.localScale = (currentLevelEarnedStars >= 2) ? scaleUpFiftyPct : Vector3.one;
        levelStation.star3.gameObject.transform.localScale = (currentLevelEarnedStars >= 3) ? scaleUpFiftyPct : Vector3.one;
        levelStation.stars.SetActive(currentLevelEarnedStars >= 1);
        levelStation.threeStarLights.SetActive(currentLevelEarnedStars >= 3);
        // Re-enables the three stars because PlayStarsEffectOnMap hides them before its effect.
        levelStation.star1.gameObject.SetActive(true);
        levelStation.star2.gameObject.SetActive(true);
        levelStation.star3.gameObject.SetActive(true);
        // Writes back an almost unchanged position, shifted by 1e-7 and 1e-6, so that the
        // ScrollRect applies its content position again.
        scrollRect.normalizedPosition = new Vector2(scrollRect.horizontalNormalizedPosition + 0.0000001f,
            scrollRect.verticalNormalizedPosition + 0.000001f);
    }

    /// <summary>
    /// Returns the level the player just came from: the loaded level's index when LevelLoader has a
    /// name, otherwise the last finished level's index (-1 when none). IndexOf gives -1 for an
    /// unknown name.
    /// </summary>
    private int GetReturnLevelIndex() {
        int reverseLevelIndex = -1;
        if (LevelLoader.levelName != string.Empty) {
            reverseLevelIndex = mapConfigData.levelNames.IndexOf(LevelLoader.levelName);
        }
        else {
            reverseLevelIndex = mapStateModel.IndexOfLastLevelFinish() - 1;
        }
        return reverseLevelIndex;
    }

    /// <summary>
    /// Used after the star particle effect: after the delay, the normal star images replace the
    /// effect.
    /// </summary>
    private IEnumerator WaitOnEndStarsEffectToFillStarsImage(LevelStation levelStation, int currentLevelEarnedStars, float wait) {
        yield return new WaitForSeconds(wait);
        FillMapStars(levelStation, currentLevelEarnedStars);
    }

    /// <summary>
    /// Finds the return station. Its stars are hidden and the effect prefab is placed under the
    /// station's stars. For 1 to 3 stars, child stars−1 is the particle system played, so 2 stars
    /// plays child 1. With 0 stars no particles play, and the one-second fill then hides the
    /// container.
    /// </summary>
    private void PlayStarsEffectOnMap() {
        int reverseLevelIndex = GetReturnLevelIndex();
        LevelStation levelStation = null;
        foreach (GameObject level in allLevels) {
            if (reverseLevelIndex == level.GetComponent<LevelStation>().levelindex) {
                levelStation = level.GetComponent<LevelStation>();
                break;
            }
        }

        if (levelStation != null) {
            // A matched station means levelindex equals reverseLevelIndex, so the name lookup uses
            // an index that a station carries.
            GameElementData starsState = levelStateModel.GetLevelProgress(mapConfigData.levelNames[reverseLevelIndex], Game.LevelProgress.LEVEL_STARS);
            int currentLevelEarnedStars = starsState.value;

            levelStation.stars.SetActive(true);
            levelStation.star1.gameObject.SetActive(false);
            levelStation.star2.gameObject.SetActive(false);
            levelStation.star3.gameObject.SetActive(false);

            GameObject effectMapParticles = Instantiate(starsEffectMapPrefab);
            effectMapParticles.transform.parent = levelStation.stars.transform;
            effectMapParticles.transform.localPosition = Vector3.zero;
            effectMapParticles.transform.localScale = Vector3.one;

            if (currentLevelEarnedStars > 0) {
                StartCoroutine(PlayStarPopSound());
                ParticleSystem particle = effectMapParticles.transform.GetChild(currentLevelEarnedStars - 1).gameObject.GetComponent<ParticleSystem>();
                particle.gameObject.SetActive(true);
                particle.Stop();
                particle.Play();
                particle.startLifetime = particle.startLifetime;
            }

            StartCoroutine(WaitOnEndStarsEffectToFillStarsImage(levelStation, currentLevelEarnedStars, 1f));
        }
    }

    /// <summary>
    /// Removes every listener added in Start. restorePurchaseClicked is removed here again even
    /// when RestorePurchase already removed it.
    /// </summary>
    protected override void OnDestroy() {

        base.OnDestroy();
        openPreLevelPopup.RemoveListener(OnOpenPreLevelPopup);
        energyChargeCompleteSignal.RemoveListener(OnEnergyChargeCompleteSignal);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
        currencyStateChanged.RemoveListener(OnCurrencyChanged);
        quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
        restorePurchaseClicked.RemoveListener(RestorePurchase);
        levelTogglePause.RemoveListener(OnLevelTogglePause);
        shopOpenedSignal.RemoveListener(OnShopOpenedSignal);
        shopClosedSignal.RemoveListener(OnShopClosedSignal);
        characterSelectionOpenedSignal.RemoveListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
    }

    /// <summary>
    /// The reward is given only while the player is logged in to the social network and the
    /// inventory lacks the FbConnect item. The prompt follows one second later.
    /// </summary>
    private void CheckRewardsAfterLogingToFbAndOpenPrompt() {
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0) {
            return;
        }

        if (generalServices.FacebookIsLogged() && !inventoryStateModel.HasItem("FbConnect")) {
            generalServices.GiveTheFbRewardsToPlayer();
            StartCoroutine(WaitToShowFbPromptScreen(1f));
        }
    }

    /// <summary>
    /// Each opener below follows one pattern: queue the popup by its Resources path, then dispatch
    /// its started signal with the data it needs. openPreLevel tells the unlock popup whether to
    /// continue into the pre-level popup.
    /// </summary>
    private void OpenUnlockPopup(bool openPreLevel, LevelStation levelStation) {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/UnlockPopup", IModalMaskType.Masked));
        unlockPopupModalStarted.Dispatch(openPreLevel, levelStation.unlockGiftGroupId, levelStation);
    }

    private void OpenPreLevelPopup(LevelStation levelStation) {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup", IModalMaskType.Masked));
        preLevelPopupModalStarted.Dispatch(levelStation.levelindex);
    }

    private void OpenOutOfLivesPopup() {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked));
        outOfLivesPopupModalStarted.Dispatch();
    }

    private void OpenGetMoreLivesPopup() {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/GetMoreLivesPopup", IModalMaskType.Masked));
        getMoreLivesPopupModalStarted.Dispatch();
    }

    /// <summary>
    /// An empty insufficientCurrencyType opens the shop without a shortfall hint, on the NONE tab.
    /// </summary>
    private void OpenShop(string insufficientCurrencyType = "") {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/Shop", IModalMaskType.Masked));
        shopModalStarted.Dispatch(ModalPopupShop.ShopTabs.NONE, insufficientCurrencyType);
    }

    private void OpenCharacterSelection() {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked));
        characterSelectionModalStarted.Dispatch();
    }

    /// <summary>
    /// Debug win. Every station whose index lies between GetMaxLevel() and the target, both
    /// included, is saved as won with 3 stars and the config's three-star score, and gets
    /// vanquished sprites. With max 5 and target 8, indices 5 to 8 are written. A won match is then
    /// recorded for the target, and ResolveAllLevels redraws the map.
    /// </summary>
    private void UnlockAllLevelsBeforeThis(LevelStation levelStation) {
        string levelName = mapConfigData.levelNames[levelStation.levelindex];

        foreach (GameObject level in allLevels) {
            LevelStation lvl = level.GetComponent<LevelStation>();
            if (lvl.levelindex <= levelStation.levelindex && lvl.levelindex >= progressStateModel.GetMaxLevel()) {
                string lvlName = mapConfigData.levelNames[lvl.levelindex];

                LevelConfigData lvlConf = levelConfigModel.GetLevelConfigById(lvlName);
                int levelScore = lvlConf.threeStarsScore;

                LevelStateData lvlData = new LevelStateData();
                lvlData.id = lvlName;
                lvlData.score = levelScore;

                GameElementData progressStars = new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), 3);
                lvlData.progress.Add(progressStars);

                progressStars = new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_SCORE.ToString(), levelScore);
                lvlData.progress.Add(progressStars);

                lvlData.status = MatchStatus.Won;
                levelStateModel.SetLevel(lvlData);

                lvl.button.image.sprite = vanquishedLevelSprite;
                lvl.star1.sprite = starOn;
                lvl.star2.sprite = starOn;
                lvl.star3.sprite = starOn;

                // A pending gift is marked unlocked before the redraw, so that ResolveAllLevels
                // does not create a new box for it. Non-upgradable groups also add one of the
                // chosen item to the inventory.
                if (lvl.unlockGiftGroupId != string.Empty) {
                    mapStateModel.AddToUnlocked(lvl.unlockGiftGroupId);
                    newStuffUnlocked.Dispatch(lvl.unlockGiftGroupId);

                    ItemGroupConfigData groupDataForUnlock = itemGroupConfigModel.GetConfig(lvl.unlockGiftGroupId);
                    ItemConfigData dataItemForUnlock = itemServices.GetItemForRefreshOrUnlock(groupDataForUnlock);

                    if (!itemServices.isUpgradebale(groupDataForUnlock)) {
                        inventoryStateModel.IncreaseQuantity(dataItemForUnlock.id, 1);
                    }
                    if (groupDataForUnlock == null && dataItemForUnlock == null) {
                        Debug.LogError("Trying to UpgradeToNextLevel with null values for groupDataForUnlock or dataItemForUnlock !");
                    }

                    // Expects the gift box to still be the spawn point's first child.
                    Destroy(lvl.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
                }
            }

            if (lvl.levelindex == levelStation.levelindex) {
                matchStateModel.StartMatchInLevel(levelName);
                matchStateModel.EndMatch(MatchStatus.Won);
            }
        }

        ResolveAllLevels();
    }

    /// <summary>
    /// Available when soft currency covers the box's first listed cost and lastFoundLevel has
    /// reached the shop-unlock level. A lastFoundLevel of -1 fails the level test.
    /// </summary>
    private bool IsMysteryBoxAvailableInShop() {
        bool isMysteryBoxAvailable = false;

        ItemConfigData mysteryBox = itemConfigModel.GetConfig("MysteryBox");
        int commonCost = mysteryBox.costs[0].value;

        bool isEnoughCoins = currencyStateModel.GetCurrencyAmount(Currency.SOFT) >= commonCost;
        bool hardUnlocked = (lastFoundLevel >= TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS);

        if (isEnoughCoins && hardUnlocked) {
            isMysteryBoxAvailable = true;
        }

        return isMysteryBoxAvailable;
    }

    /// <summary>
    /// The button shows only when no video was watched on today's server day-of-year and an ad is
    /// ready; in every other case it is hidden.
    /// </summary>
    private void CheckIfVideoIsAvailable() {
        if (!mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear)) {
            if (rewardedAds.IsAdReady()) {
                getMoneyButton.SetActive(true);
            }
            else {
                getMoneyButton.SetActive(false);
            }
        }
        else {
            getMoneyButton.SetActive(false);
        }
    }
    
    private void DisableSoundForVideoAd() {
        // disable music for video ad
        ToggleSoundState();
    }

    /// <summary>
    /// A flip-flop on soundWasON. The first call mutes playing music and sets the flag, and the
    /// next call unmutes it. If music was already muted and the flag is clear, the else branch runs
    /// and unmutes it.
    /// </summary>
    public void ToggleSoundState() {
        if (!soundManager.IsLayerMuted(SoundLayer.Music) && !soundWasON) {
            soundWasON = true;
            soundManager.MuteSoundLayer(SoundLayer.Music);
        } else {
            soundWasON = false;
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }
    }

    IEnumerator WaitToPulseEnergyHud(float wait) {
        yield return new WaitForSeconds(wait);
        energyHudAnimator.SetTrigger("Pulse");
    }

    /// <summary>
    /// Non-masked prompt; the two true flags are passed through to Add and to the signal.
    /// </summary>
    IEnumerator WaitToShowFbPromptScreen(float wait) {
        yield return new WaitForSeconds(wait);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
        promptModalStarted.Dispatch(true, true);
    }

    /// <summary>
    /// Both cameras switch together, but only when hudCamera is assigned; mapCamera is then assumed
    /// to be set as well.
    /// </summary>
    void EnableOrDisableMapAndHUDCameras(bool show) {
        Debug.Log("++++++++++++++++++++++ (devuser) EnableOrDisableMapAndHUDCameras ");
        if (hudCamera != null) {
            hudCamera.gameObject.SetActive(show);
            mapCamera.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Unlike Start, this updates only the regular notification image, from availability alone,
    /// without the campaign check.
    /// </summary>
    void OnCurrencyChanged() {
        mysteryBoxShopNotifImage.gameObject.SetActive(IsMysteryBoxAvailableInShop());
    }

    #region UI_HANDLERS

    /// <summary>
    /// Same gate as CheckIfVideoIsAvailable. On request, music is muted, and a one-shot result
    /// listener is added before dispatch; OnRewardVideoSignal removes it and restores the music
    /// whatever the outcome.
    /// </summary>
    public void OnClickHandlerWatchRewardVideo() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // reward the player with Tom (call service) and disable getMoneyButton
        if (!mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear)) {
            if (rewardedAds.IsAdReady()) {
                DisableSoundForVideoAd();                
                rewardedAdResultSignal.AddListener(OnRewardVideoSignal);
                GameElementData reward = new GameElementData(GameElementType.Item, "SummonTom", 1);
                requestRewardedAdsSignal.Dispatch(reward);
            }
            else {
                getMoneyButton.SetActive(false);
            }
        }
        else {
            getMoneyButton.SetActive(false);
        }
    }

    /// <summary>
    /// Turning debug win mode on snapshots every station's interactable state and then opens all
    /// stations. Turning it off restores the snapshot only for indices at or above GetMaxLevel();
    /// lower stations keep their current state. The button's color and its first child's Text color
    /// swap to show the mode.
    /// </summary>
    public void OnClickHandlerWinDebug() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (winDebugEnabled) {
            foreach (KeyValuePair<int, bool> buttonInteractableStatus in levelsButtonInteractableStatus) {
                if (buttonInteractableStatus.Key >= progressStateModel.GetMaxLevel()) {
                    foreach (GameObject level in allLevels) {
                        if (buttonInteractableStatus.Key == level.GetComponent<LevelStation>().levelindex) {
                            level.GetComponent<LevelStation>().button.interactable = buttonInteractableStatus.Value;
                        }
                    }
                }
            }
            winDebugEnabled = false;
            winDebugButtonImage.color = Color.white;
            winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.black;
        }
        else {
            levelsButtonInteractableStatus.Clear();
            foreach (GameObject level in allLevels) {
                int levelIndex = level.GetComponent<LevelStation>().levelindex;
                bool buttonIsInteractable = level.GetComponent<LevelStation>().button.interactable;
                // Dictionary.Add throws on a repeated key, so every station needs a distinct
                // levelindex.
                levelsButtonInteractableStatus.Add(levelIndex, buttonIsInteractable);
            }
            foreach (GameObject level in allLevels) {
                level.GetComponent<LevelStation>().button.interactable = true;
            }
            winDebugEnabled = true;
            winDebugButtonImage.color = Color.gray;
            winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.white;
        }
    }

    /// <summary>
    /// In debug win mode, tapping marks levels as won. Otherwise an unseen gift box opens the
    /// unlock popup first, and empty energy opens out-of-lives when energy is enabled for
    /// lastFoundLevel + 1. Any other case opens the pre-level popup. Two sounds play: a tap first,
    /// then the level tap.
    /// </summary>
    public void ShowPreLevelPopup(LevelStation levelStation) {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (!winDebugEnabled) {
            if (levelStation.unlockGiftBox == null || (levelStation.unlockGiftBox != null && levelStation.unlockSeen)) {
                if (energySystemService.IsEnergyEmpty && mapStateModel.isEnergySystemEnabled(lastFoundLevel + 1)) {
                    // Analytics gets the 1-based level number, levelindex + 1.
                    analytics.OutOfLivesOpenedEvent(Application.loadedLevelName, (levelStation.levelindex + 1));
                    OpenOutOfLivesPopup();
                }
                else {
                    OpenPreLevelPopup(levelStation);
                }
            }
            else {
                OpenUnlockPopup(true, levelStation);
            }
        }
        else {
            UnlockAllLevelsBeforeThis(levelStation);
        }
        soundManager.PlaySound(CustomSoundMapping.Map.TapLevelOnMap, SoundLayer.Main);
    }

    /// <summary>
    /// Same energy gate as ShowPreLevelPopup. The other branch only queues the pre-level modal and
    /// dispatches no started signal.
    /// </summary>
    public void OnLevelChosen(LevelConfigData lvlConfData) {
		if (energySystemService.IsEnergyEmpty && mapStateModel.isEnergySystemEnabled(lastFoundLevel + 1)) {
            OpenOutOfLivesPopup();
        }
        else {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup", IModalMaskType.Masked));
        }
    }

    /// <summary>
    /// Empty energy opens out-of-lives, with level 0 sent to analytics. Partial energy opens
    /// get-more-lives. Full energy only plays the tap.
    /// </summary>
    public void OnClickHandlerEnergy() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (energySystemService.IsEnergyEmpty) {
            analytics.OutOfLivesOpenedEvent(Application.loadedLevelName, 0);
            OpenOutOfLivesPopup();
        }
        else if (energySystemService.IsEnergyPartial) {
            OpenGetMoreLivesPopup();
        }
    }

    public void OnClickHandlerMessage() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked));
        messagesPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerSettings() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked));
        settingsPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerEvents() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
    }

    /// <summary>
    /// While lastFoundLevel is from 0 to just below the shop-unlock level, a tutorial message
    /// replaces the popup; at -1 the popup opens normally.
    /// </summary>
    public void OnClickHandlerGarfield() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        if (lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS) {
            tutorialMap.TutorialMessageUnlockButtons();
        }
        else {
            OpenCharacterSelection();
        }
    }

    /// <summary>
    /// The tutorial-step signal is dispatched on every click, before the same tutorial gate used
    /// for character selection.
    /// </summary>
    public void OnClickHandlerShop() {
        finishTutorialMapStep.Dispatch();

        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        if (lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS) {
            tutorialMap.TutorialMessageUnlockButtons();
        }
        else {
            OpenShop();
        }
    }

    /// <summary>
    /// false means the unlock popup does not continue into the pre-level popup.
    /// </summary>
    public void OnClickHandlerUnlockGiftBox(LevelStation levelStation) {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        OpenUnlockPopup(false, levelStation);
    }

    public void OnClickHandlerDebugMaxHearts() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        energySystemService.ChargeEnergy(energySystemService.MaxEnergy);
    }

    public void OnClickHandlerDebugSpendHeart() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        energySystemService.ConsumeEnergy(1);
    }

    #endregion UI_HANDLERS

    private void OnOpenPreLevelPopup(LevelStation levelStation) {
        OpenPreLevelPopup(levelStation);
    }

    /// <summary>
    /// On a watched video: grants one SummonTom, stores today's day-of-year so the button stays
    /// off, shows the reward popup and sends analytics. In every case the listener removes itself,
    /// so one result is handled per request, and music is toggled back on.
    /// </summary>
    public void OnRewardVideoSignal(bool watched, GameElementData reward) {
       
        if (watched) {
            inventoryStateModel.IncreaseQuantity("SummonTom", 1);
            mapStateModel.setDayEdgarVideoWatched(serverTime.GetLocalTime().DayOfYear);

            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RewardNotificationPopup", IModalMaskType.Masked), true, true);
            rewardNotificationPopupModalStarted.Dispatch();

            getMoneyButton.SetActive(false);
            analytics.RVWatchedEvent("MAP UI VIDEO REWARD");

            TransactionItemData reward1 = new TransactionItemData(1, "SummonTom", "TomToken");
            TransactionItemData[] rewardItems = new TransactionItemData[] { reward1 };
            VirtualCurrencyData[] rewardVirtualCurrencies = new VirtualCurrencyData[] { };
            analytics.RewardCollectedEvent("MAP UI VIDEO REWARD", rewardItems, rewardVirtualCurrencies, false);
        }
        rewardedAdResultSignal.RemoveListener(OnRewardVideoSignal);
        ToggleSoundState(); // enabling back music

    }
    /// <summary>
    /// Pulses the energy HUD one second after charging completes.
    /// </summary>
    private void OnEnergyChargeCompleteSignal() {
        StartCoroutine(WaitToPulseEnergyHud(1f));
    }

    /// <summary>
    /// Clearing the name makes GetReturnLevelIndex fall back to the last finished level on later
    /// lookups.
    /// </summary>
    private void OnModelSyncCompletedSignal() {
        LevelLoader.levelName = string.Empty;
    }

    /// <summary>
    /// Map and HUD cameras stay off while the shop or character selection is open, and come back on
    /// when it closes.
    /// </summary>
    private void OnShopOpenedSignal() {
        EnableOrDisableMapAndHUDCameras(false);
    }

    private void OnShopClosedSignal() {
        EnableOrDisableMapAndHUDCameras(true);
    }

    private void OnCharacterSelectionOpenedSignal() {
        EnableOrDisableMapAndHUDCameras(false);
    }

    private void OnCharacterSelectionClosedSignal() {
        EnableOrDisableMapAndHUDCameras(true);
    }
    
    /// <summary>
    /// Max level is clamped to at least 1 and sent as a string.
    /// </summary>
    public void RefreshScoreDataOnSceneLoad() {
        int maxLevel = Math.Max(progressStateModel.GetMaxLevel(), 1);
        socialSync.RefreshRelationsScores(maxLevel.ToString());
    }

    private void OnOpenQuitAppPopup() {
        OpenQuitAppDialog();
    }

    /// <summary>
    /// Only opens when no modal is present, so the quit request is ignored while any popup is open.
    /// </summary>
    private void OpenQuitAppDialog() {
        if (!modalityManager.IsModalPresent) {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked));
            quitAppModalStarted.Dispatch();
        }
    }

    /// <summary>
    /// Automatic restore runs only on Android, only when online, and only while the
    /// PurchasesRestored pref is 0. That pref is written only by RestorePurchaseComplete.
    /// </summary>
    private void CheckRestorePurchases() {
        if (Application.platform == RuntimePlatform.Android && networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored", 0) == 0) {
            billingService.RestorePurchases();
        }
    }

    /// <summary>
    /// Offline, nothing is shown or restored. Either way the click listener is removed, so later
    /// clicks in this scene reach no handler here.
    /// </summary>
    public void RestorePurchase() {
        if (networkCheck.HasInternetConnection()) {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
            billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            billingService.RestorePurchases();
        }
        restorePurchaseClicked.RemoveListener(RestorePurchase);
    }

    /// <summary>
    /// Like the automatic check, but it also needs an authenticated social service, and it shows
    /// the restoring popup and waits for completion.
    /// </summary>
    public void AutoRestorePurchase() {
        if (networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored", 0) == 0) {
            if (socialService.IsAuthenticated) {
                modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
                billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
                billingService.RestorePurchases();
            }
        }
    }

    /// <summary>
    /// Sets the pref whatever done reports, closes the restoring popup and drops the one-shot
    /// listener.
    /// </summary>
    public void RestorePurchaseComplete(bool done) {
        PlayerPrefs.SetInt("PurchasesRestored", 1);
        restoringPurchasesCloseModal.Dispatch();
        billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);
    }

    /// <summary>
    /// Losing focus with energy not full arms the flag. Regaining focus with energy full shows the
    /// max-energy popup once and disarms the flag.
    /// </summary>
    private void OnApplicationFocus(bool inFocus) {
        if (inFocus) {
            if (energySystemService.IsEnergyFull && shouldReportFullEnergy) {
                shouldReportFullEnergy = false;
                modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/NotificationMaxEnergyPopup", IModalMaskType.Masked), true, true);
                energyRestoredPopupModalStarted.Dispatch();
            }
        } else {
            if (!energySystemService.IsEnergyFull) {
                shouldReportFullEnergy = true;
            }
        }
    }

    /// <summary>
    /// Pausing freezes scaled time at 0 and resuming sets it to 1, not to any earlier value.
    /// </summary>
    private void OnLevelTogglePause(bool pause) {
        if (pause) {
            Time.timeScale = 0f;
        }
        else {
            Time.timeScale = 1f;
        }
    }
}
