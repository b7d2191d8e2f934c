using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using System;
using TabTale;

public class ModalPopupShop : BaseModalView, IBackButtonListener
{
    public enum ShopTabs { NONE, UPGRADES, FREE_STUFF, STORE }
    public static bool showUpgradeTut = false;

    public ScrollRect scrollList;
    public GameObject contentUpgradesCostumes;
    public GameObject contentUpgradesBoosts;
    public GameObject contentUpgradesSingleUse;
    public GameObject contentUpgradesPowerups;
    public RectTransform contentUpgrades;
    public RectTransform contentFreeStuff;
    public RectTransform contentStore;
    public Button unpressedUpgradesButton;
    public Button unpressedFreeStuffButton;
    public Button unpressedStoreButton;
    public Image pressedUpgradesButton;
    public Image pressedFreeStuffButton;
    public Image pressedStoreButton;
    public Text softCurrency;
                   
    public GameObject contactingStoreOverlay;
    public Text contactingStorText;
    public GameObject middlePart; 
    public GameObject topPart;
    public GameObject bottomPart;
    public Button plusOnTopPart;
     
    //localization
    public Text shopUpgradesTabTextEnabled;
    public Text shopFreeTextEnabled;
    public Text shopStoreTabTextEnabled;
    public Text shopUpgradesTabTextDisabled;
    public Text shopFreeTextDisabled;
    public Text shopStoreTabTextDisabled;
    public Text shopBoostTitle;
    public Text shopSingleUseTitle;
    public Text shopPowerupsTitle;

    public Sprite purpleBanner;
    public Sprite blueBox;
    public Sprite greenButton;
    
    NotConnectedPart notConnectedPart; 
    ShopListItem rvMemorizedShopListItem;
    bool refreshAllUpgrades = false;
    bool openShop = false;
    
    delegate void Updater();
    Updater updater = null;
    ShopTabs forcedTab = ShopTabs.NONE;
    
    ShopListItem starForStampShopListItem;
    GameObject starForStampGameObject;
    GameObject tutorialMysteryBoxElement;
    GameObject tutorialUpgradeElement;
    int currentItemLevel = 0;
    bool interactableBuyButton = true;
    bool itemIsUpgradebale = false;
    bool isUpgradeTab = false, isFreeTab = false, isStoreTab = false;
    MapConfigData mapConfigData = null;
    
#if !UNITY_IOS    
    int numberOfPowerups = 0;
    int powerupsWithFiveStars = 0;
#endif

    //data
    ShopTabs pressedTab = ShopTabs.UPGRADES;

    List<string> newUnlockedItems = new List<string>();

    Dictionary<string, GameObject> categoryScrollContents = new Dictionary<string, GameObject>();
    Dictionary<string, GameObject> allItems = new Dictionary<string, GameObject>();

    string insufficientCurrencyType = string.Empty;
    List<GameObject> starForAnimationStampGameObject = new List<GameObject>();
    Vector3 stampStarRotation = Vector3.zero;
    Vector3 stampStarScale = Vector3.one;

    Vector3 tutorialElementPos = Vector3.zero;
    List<GameElementData> gameElementsData = new List<GameElementData>();

    void Translate()
    {
        shopUpgradesTabTextEnabled.text = GameLocalization.Get("shopTabUpgrades");
        shopUpgradesTabTextDisabled.text = GameLocalization.Get("shopTabUpgrades");
        shopFreeTextEnabled.text = GameLocalization.Get("shopTabFree");
        shopFreeTextDisabled.text = GameLocalization.Get("shopTabFree");
        shopStoreTabTextEnabled.text = GameLocalization.Get("shopTabStore");
        shopStoreTabTextDisabled.text = GameLocalization.Get("shopTabStore");
        shopBoostTitle.text = GameLocalization.Get("shopBoostTitle");
        shopSingleUseTitle.text = GameLocalization.Get("shopSingleUseTitle");
        shopPowerupsTitle.text = GameLocalization.Get("shopPowerupTitle");
        contactingStorText.text = GameLocalization.Get("shopContactingStoreText");
    }
    
    // ---------------- MORE INFO ON WHERE THIS IS OPENED FROM. THIS IS BEING REPORTED TO ANALYTICS ------------ //
    public static string ShopOpenedFrom = "MAP";

    #region Init Signals

    [Inject]
    public ShopModalStarted shopModalStarted { get; set; }

    [Inject]
    public ShopPopupAnimationInFinished shopPopupAnimationInFinished { get; set; }
    
    [Inject]
    public ShopPopupAnimationOutFinished shopPopupAnimationOutFinished { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }
    
    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }
    
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    
    [Inject]
    public NewStuffUnlocked newStuffUnlocked { get; set; }

    [Inject]
    public BuyNotificationPopupStarted buyNotificationPopupStarted { get; set; }
    
    [Inject]
    public ItemServices itemServices { get; set; }
    
    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }
    
    [Inject]
    public IStoreManager storeManager { get; set; }
   
    [Inject]
    public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public RewardConfigModel rewardConfigModel { get; set; }
    
    [Inject]
    public RewardItemConfigModel rewardItemConfigModel { get; set; }
    
    [Inject]
    public RewardStateModel rewardStateModel { get; set; }
    
    [Inject]
    public RewardService rewardService { get; set; }

    [Inject]
    public IBillingService billingService { get; set; }

    [Inject]
    public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

    [Inject]
    public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

    [Inject]
    public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }

    [Inject]
    public PromptModalStarted promptModalStarted { get; set; }

    [Inject]
    public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

    [Inject]
    public ModalMysteryBoxRewardStarted modalMysteryBoxRewardStarted { get; set; }

    [Inject]
    public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public EnergySystemService energySystemService { get; set; }

    [Inject]
    public ShopOpenedSignal shopOpenedSignal { get; set; }

    [Inject]
    public ShopClosedSignal shopClosedSignal { get; set; }
    
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public AchievementManager achievementManager { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public CollectGameElementsSignal collectGameElementsSignal { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted { get; set; }

    [Inject]
    public MysteryBoxTutorialBought mysteryBoxTutorialBought { get; set; }

    [Inject]
    public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop { get; set; }

    [Inject]
    public ISocialNetworkService facebookService { get; set; }

    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }

    [Inject]
    public PromotionPurchasePeriodJustFinished promotionPurchasePeriodJustFinished { get; set; }
    
    [Inject]
    public CampaignPeriodJustFinished campaignPeriodJustFinished { get; set; }
    
    [Inject]
    public PromotionPurchaseComplete promotionPurchaseComplete { get; set; }

    [Inject]
    public SettingsStateModel settingsStateModel { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

    #endregion Init Signals

    protected override void Awake()
    {
        base.Awake();
        Translate();
        updater += Empty;
        shopModalStarted.AddListener(OnShopModalStarted);

        #if UNITY_IOS
        iRate.DaysUntilPrompt = 0;
        iRate.UsesUntilPrompt = 3;
        iRate.RemindPeriod = 1;
        iRate.PromptAtLaunch = true;
        #endif
    }

    protected override void Start()
    {
        base.Start();
        newStuffUnlocked.AddListener(OnNewStuffUnlocked);
        modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
        restorePurchaseClicked.AddListener(OnRestorePurchaseClicked);
    }

    void Update()
    {
        updater();
    }

    void Empty()
    {
    }

    #region Animations

    void RefreshMaxOutHeartsIfNecessary()
    {
        if (!allItems["MaxOutHearts"].GetComponent<ShopListItem>().buyButton.interactable && !energySystemService.IsEnergyFull ||
            allItems["MaxOutHearts"].GetComponent<ShopListItem>().buyButton.interactable && energySystemService.IsEnergyFull)
        {
            ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig("MaxOutHearts");
            RefillItem(itemGroupData);
        }
    }

    void StampStarEffect()
    {
        if (starForAnimationStampGameObject.Count > 0)
        {
            stampStarRotation = starForAnimationStampGameObject[0].transform.localRotation.eulerAngles;
            stampStarScale = starForAnimationStampGameObject[0].transform.localScale;
          
            stampStarRotation.z -= 85 * Time.deltaTime;
            stampStarScale.x -= 3.2f * Time.deltaTime;
            stampStarScale.y -= 3.2f * Time.deltaTime;
            stampStarScale.z -= 3.2f * Time.deltaTime;

            starForAnimationStampGameObject[0].transform.localRotation = Quaternion.Euler(stampStarRotation);
            starForAnimationStampGameObject[0].transform.localScale = stampStarScale;

            if (starForAnimationStampGameObject[0].transform.localScale.x <= 1)
            {
                if (starForAnimationStampGameObject.Count == 0) {
                    updater -= StampStarEffect;
                    starForAnimationStampGameObject.Clear();
                    starForStampGameObject = null;
                    starForStampShopListItem = null;
                }
                starForAnimationStampGameObject[0].transform.localScale = Vector3.one;   
                starForAnimationStampGameObject[0].transform.localRotation = Quaternion.Euler(Vector3.zero);
                starForStampShopListItem.shakeAnimator.SetTrigger("Shake");
                starForAnimationStampGameObject.Remove(starForAnimationStampGameObject[0]);
            }
        }
    }

    void OpenShopInNextFrame()
    {
        if (openShop)
        {
            RefreshMaxOutHeartsIfNecessary();

            if (forcedTab != ShopTabs.NONE)
            {
                GoToStoreTab(insufficientCurrencyType);
                pressedTab = forcedTab;
                forcedTab = ShopTabs.NONE;
            }

            shopOpenedSignal.Dispatch();
            gameObject.SetActive(true);
            updater -= OpenShopInNextFrame;
        }
        else
        {
            openShop = true;
        }
    }

    

	#endregion Animations

	protected override void OnDestroy()
    {
        base.OnDestroy();
        shopModalStarted.RemoveListener(OnShopModalStarted);
        newStuffUnlocked.RemoveListener(OnNewStuffUnlocked);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
        restorePurchaseClicked.RemoveListener(OnRestorePurchaseClicked);
        promotionPurchasePeriodJustFinished.RemoveListener(OnPromotionPurchasePeriodJustFinished);
        campaignPeriodJustFinished.RemoveListener(OnCampaignPeriodJustFinished);

        RemoveShopListeners();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AddShopListeners();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        RemoveShopListeners();
    }

    void AddShopListeners()
    {
        shopPopupAnimationInFinished.AddListener(OnShopPopupAnimationInFinished);
        shopPopupAnimationOutFinished.AddListener(OnShopPopupAnimationOutFinished);
        
        currencyStateChanged.AddListener(OnCurrencyStateChanged);
        singleUseItemQuantuityChanged.AddListener(OnSingleUseItemQuantuityChanged);
        rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);

        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
        socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);

        promotionPurchasePeriodJustFinished.AddListener(OnPromotionPurchasePeriodJustFinished);
        campaignPeriodJustFinished.AddListener(OnCampaignPeriodJustFinished);

        modalMysteryBoxRewardOutFinished.AddListener(AddShopListeners);
        modalMysteryBoxRewardOutFinished.AddListener(RefreshCurrencyChangeTextAfterMysteryBoxClose);
    }

    void RemoveShopListeners()
    {
        shopPopupAnimationInFinished.RemoveListener(OnShopPopupAnimationInFinished);
        shopPopupAnimationOutFinished.RemoveListener(OnShopPopupAnimationOutFinished);

        currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
        singleUseItemQuantuityChanged.RemoveListener(OnSingleUseItemQuantuityChanged);
        rewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);

        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);

        promotionPurchasePeriodJustFinished.RemoveListener(OnPromotionPurchasePeriodJustFinished);
        campaignPeriodJustFinished.RemoveListener(OnCampaignPeriodJustFinished);

        modalMysteryBoxRewardOutFinished.RemoveListener(AddShopListeners);
        modalMysteryBoxRewardOutFinished.RemoveListener(RefreshCurrencyChangeTextAfterMysteryBoxClose);
    }

    #region Restore Purchase Methods

    void RefreshAllItemsAfterRestore(bool b)
    {
        RefreshAllItems();
    }

    void RefreshAllItemsAfterPurchased(PurchaseIAPResult b)
    {
        RefreshAllItems();
    }

    #endregion Restore Purchase Methods

    #region Back Button
    public void SubscribeToBackButtonEvent()
    {

    }

    public void UnSubscribeFromBackButtonEvent()
    {

    }

    public bool HandleBackButtonPress()
    {
        OnClickHandlerClose();
        return true;
    }
    #endregion Back Button

    void RefreshCurrencyChangeTextAfterMysteryBoxClose()
    {
        currencyStateChanged.Dispatch();
    }
	
	void EnableTab(ShopTabs tab)
    {
		isUpgradeTab = tab == ShopTabs.UPGRADES;
		isFreeTab = tab == ShopTabs.FREE_STUFF;
		isStoreTab = tab == ShopTabs.STORE;
		plusOnTopPart.interactable = !isStoreTab;
        
        ReportShopToAnalytics(tab.ToString(), tab.ToString(), "SHOP");

        if (isUpgradeTab)
            scrollList.content = contentUpgrades;
        else if (isFreeTab)
            scrollList.content = contentFreeStuff;
        else if (isStoreTab)
            scrollList.content = contentStore;

        pressedUpgradesButton.gameObject.SetActive(isUpgradeTab);
        unpressedUpgradesButton.gameObject.SetActive(!isUpgradeTab);

        pressedFreeStuffButton.gameObject.SetActive(isFreeTab);
        unpressedFreeStuffButton.gameObject.SetActive(!isFreeTab);

        pressedStoreButton.gameObject.SetActive(isStoreTab);
        unpressedStoreButton.gameObject.SetActive(!isStoreTab);

        contentUpgrades.gameObject.SetActive(isUpgradeTab);
        contentFreeStuff.gameObject.SetActive(isFreeTab);
        contentStore.gameObject.SetActive(isStoreTab);

        pressedTab = tab;
    }

    void CheckIsVideoReadyAndSetElementsForBuyButton()
    {
        if (rvMemorizedShopListItem != null)
        {
            if (rewardedAds.IsAdReady() && networkCheck.HasInternetConnection())
            {
                rvMemorizedShopListItem.buyButton.interactable = true;
                interactableBuyButton = true;
                rvMemorizedShopListItem.buyButtonImage.gameObject.SetActive(true);
                rvMemorizedShopListItem.priceLabelPrefix.gameObject.SetActive(false);
                rvMemorizedShopListItem.notAvailableLabel.gameObject.SetActive(false);
            }
            else
            {
                rvMemorizedShopListItem.buyButton.interactable = false;
                interactableBuyButton = false;
                rvMemorizedShopListItem.buyButtonImage.gameObject.SetActive(false);
                rvMemorizedShopListItem.priceLabelPrefix.gameObject.SetActive(false);
                rvMemorizedShopListItem.notAvailableLabel.gameObject.SetActive(true);
            }
        }
    }

    GameObject InstantiateItemPrefab(List<AssetData> assets, string prefabSufix = "")
    {
        //get prefab path from itemGroupData assets 
        string path = string.Empty;
        foreach (AssetData a in assets)
        {
            if (a.id == "prefabPath")
            {
                path = a.value;
            }
        }

        //if prefabPath not found, return null
        if (path == string.Empty)
        {
            Debug.LogError("Not possible populate this item because prefabPath is not found!");
            return null;
        }
        path = path + prefabSufix;
        //get prefab from Resources
        UnityEngine.Object prefab = Resources.Load(path);
        //create gameObject and instantiate prefab
        GameObject go = Instantiate(prefab) as GameObject;

        return go;
    }

    void FillItem(GameObject item, ItemConfigData data, ItemGroupConfigData groupData, bool refresh = false)
    {
        ShopListItem current = item.GetComponent<ShopListItem>();
        interactableBuyButton = true;
        
        #region PriceLabel 

        //if iap item don't have price, use this currency
        if ((data.iapConfigId == string.Empty) || (data.iapConfigId == "EMPTY")) {
            if ((data.itemType == ItemType.Currency) || (data.itemType == ItemType.Reward && groupData.category == "Single Use") || groupData.category == "Tutorial Shop") {
                current.priceIconHolder.gameObject.SetActive((data.costs.Count > 0));

                foreach (GameElementData ged in data.costs) {
                    if (ged.type == GameElementType.Currency) {
                        Currency itemCurrency = (Currency)Enum.Parse(typeof(Currency), ged.key);
                        if (itemCurrency == Currency.SOFT) {
                            current.priceIconHolder.sprite = itemServices.mapImagesHolder.softCurrencyImage;
                        } else if (itemCurrency == Currency.HARD) {
                            current.priceIconHolder.sprite = itemServices.mapImagesHolder.hardCurrencyImage;
                        }
                        if (current.priceLabelAdditional == null) {
                            current.priceLabel.text = ged.value.ToString ();
                        } else {
                            current.priceLabel.gameObject.SetActive (false);
                            current.priceLabelAdditional.gameObject.SetActive (true);
                            current.priceLabelAdditional.text = ged.value.ToString ();
                        }
                    }
                }
            }
            else if (data.itemType == ItemType.Reward) {
                current.buyButton.gameObject.SetActive(true);
                
                if (data.category == "RewardVideo") {
                    rvMemorizedShopListItem = item.GetComponent<ShopListItem>();
                    CheckIsVideoReadyAndSetElementsForBuyButton();
                } else if (data.id == "FbConnect") {
                    if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
                        current.gameObject.SetActive(false);

                    current.buyButton.gameObject.SetActive(false);

                    if (!generalServices.FacebookIsLoggedInAndVerified()) {
                        current.FbConnectButton.gameObject.SetActive(true);
                        current.FbConnectButton.onClick.RemoveListener(OnClickHandlerFbConnect);
                        current.FbConnectButton.onClick.AddListener(OnClickHandlerFbConnect);
                    } else {
                        current.claimedButton.gameObject.SetActive(true);
                        current.FbConnectButton.gameObject.SetActive(false);
                    }
                } else {
                    if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
                        current.gameObject.SetActive(false);
                    //make link between itemData.type key and reward data
                    RewardItemConfigData rd = rewardItemConfigModel.GetItemById(data.itemTypeKey);
                    //get GameElementData full info from rewarConfigModel
                    foreach (GameElementData ged in rd.rewards) {

                        if (ged.type == GameElementType.Currency) {
                            Currency rewardableCurrency = (Currency)Enum.Parse(typeof(Currency), ged.key);
                            if (rewardableCurrency == Currency.SOFT) {
                                current.priceIconHolder.sprite = itemServices.mapImagesHolder.softCurrencyImage;
                            } else if (rewardableCurrency == Currency.HARD) {
                                current.priceIconHolder.sprite = itemServices.mapImagesHolder.hardCurrencyImage;
                            }

                            current.priceLabel.text = ged.value.ToString();
                        }
                    }
                }
            }
        } else { // if item have iapConfigId
            
            //get price from billing service using iapConfigId
            string oldItemIDForPromotion = itemServices.GetPropertyFromItemGroupDataById(groupData, "oldItemIDForPromotion");
            ItemConfigData itemDataForInitialPrice = null;
            if (oldItemIDForPromotion != string.Empty) {
                itemDataForInitialPrice = itemConfigModel.GetConfig(oldItemIDForPromotion);
            }
            current.priceLabel.text = billingService.GetLocalizedPriceString(data.iapConfigId);
            if (itemDataForInitialPrice != null) {
                current.oldPricePromotion.text = billingService.GetLocalizedPriceString(itemDataForInitialPrice.iapConfigId);
            }
        }
        #endregion

        int markerValue = 0;

        foreach (GenericPropertyData p in data.properties) {
            if (p.id == "title") {
                current.title.text = GameLocalization.Get(p.value);
            }
            if (p.id == "description") {
                current.description.text = GameLocalization.Get(p.value);
            }
            if (p.id == "image") {
                if (p.type == PropertyType.Image) {
                    SetMysteryBoxImage(p, current);
                } else {
                    Debug.LogError("Item image in shop have a wrong type in editor!");
                }
            }
            if (p.id == "marker") {
                int.TryParse(p.value, out markerValue);
            }
            if (p.id == "shopItemMarkerValue") {
                current.marker.gameObject.SetActive(true);
                string localizedMarker = GameLocalization.Get(p.value);
                localizedMarker = string.Format(localizedMarker, markerValue);
                current.markerText.text = localizedMarker;
            }
            if (p.id == "priceLabelPrefix") {
                current.priceLabelPrefix.text = GameLocalization.Get(p.value);
            }
            if (p.id == "purchasableOnlyOnce" && inventoryStateModel.HasItem(data.id)) {
                current.buyButton.gameObject.SetActive(false);
                current.onCheckmark.SetActive(true);                
            }
        }

        if (itemServices.GetPropertyFromItemDataById(data, "showCounterLabel") != string.Empty) {
            current.quantityLabel.text = GameLocalization.Get("shopYouHaveLabel") + " " + inventoryStateModel.GetQuantity(data.id).ToString();
            current.quantityLabel.transform.gameObject.SetActive(true);
        }

        if(refresh)
            current.buyButton.onClick.RemoveAllListeners();

        if (current.claimedButton != null) {
            bool hasItem = inventoryStateModel.HasItem(data.id);
            current.buyButton.gameObject.SetActive(!hasItem);
            current.claimedButton.gameObject.SetActive(hasItem);
            if(refresh)
                current.claimedButton.onClick.RemoveAllListeners();
            current.claimedButton.onClick.AddListener(delegate { 
                OnClickHandlerBuyInStore(groupData.id, data.id, false); 
            });
        }
        
        #region Upgrade Stars

        currentItemLevel = itemServices.GetLevelOfItem(groupData);
        itemIsUpgradebale = itemServices.isUpgradebale(groupData);
        //fill stars and check if it is tab2 (upgradable) or tab1 (buyable)
        if (itemIsUpgradebale || (data.category == "Single Use"))
        {
            int finishLevel = 0;
            foreach (KeyValuePair<string, string> u in mapConfigData.unlocks)
            {
                if (u.Value == groupData.id)
                {
                    int.TryParse(u.Key, out finishLevel);
                }
            }
            if (!mapStateModel.ItemIsUnlocked(groupData.id) && currentItemLevel == 0)
            {
                string tempLabel = GameLocalization.Get("shopFinishLevelX");
                tempLabel = string.Format(tempLabel, finishLevel);
                current.statusLabel.text = tempLabel;
                interactableBuyButton = false;
            }
            else if (currentItemLevel >= groupData.items.Count)
            {
                current.statusLabel.text = GameLocalization.Get("shopMaxLevel");
                interactableBuyButton = false;
            }
            else if (data.id == "MaxOutHearts" && energySystemService.IsEnergyFull)
            {
                current.statusLabel.text = GameLocalization.Get("shopMaxHearts");
                interactableBuyButton = false;
            }
            if (itemIsUpgradebale)
            {
                //fill stars if exist
                int emptyStars = current.emptyUpgradeStars.Length;
                int fullStars = current.fullUpgradeStars.Length;
                if ((emptyStars == 5) && (fullStars == 5))
                {
                    if (mapStateModel.ItemIsUnlocked(groupData.id))
                    {
                        for (int i = 0; i <= 4; i++) {
                            if (i + 1 <= currentItemLevel) {
                                current.fullUpgradeStars[i].SetActive(true);
                                if (current.fullUpgradeStars[i] != starForStampGameObject) {
                                    current.fullUpgradeStars[i].transform.localScale = Vector3.one;
                                    current.fullUpgradeStars[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
                                } else if (starForAnimationStampGameObject.Count == 1) {
                                  
                                    updater -= StampStarEffect;
                                    updater += StampStarEffect;
                                    
                                }
                            } else if (i + 1 == currentItemLevel) {
                                Debug.LogError("++++++ " + currentItemLevel + " / " + current.fullUpgradeStars[i].GetInstanceID() + " // " + current.fullUpgradeStars[i].name + " / " + item.name);
                            } else {
                                current.emptyUpgradeStars[i].SetActive(true);
                            }
                        }
                    }
                }
            }
            current.priceLabel.gameObject.SetActive(interactableBuyButton);
            current.priceIconHolder.gameObject.SetActive(interactableBuyButton);
            current.statusLabel.gameObject.SetActive(!interactableBuyButton);
        }

        #endregion
        #region BuyButton Events
        current.buyButton.interactable = interactableBuyButton;
        current.buyButton.onClick.AddListener(delegate {
            OnClickHandlerBuyInStore(groupData.id, data.id, false);
        });
        if (data.id == "MysteryBox") {
            current.showPrizesButton.gameObject.SetActive(true);
            current.showPrizesButton.onClick.RemoveListener(ShowprizeList);
            current.showPrizesButton.onClick.AddListener(ShowprizeList);
        }
        #endregion
        item.name = data.id;
    }

    void ShowprizeList() {
        modalityManager.Add(new AppModalHandle("Prefabs/MysteryBox/MysteryBoxPrizeListView", IModalMaskType.Masked),true,true);
        modalMysteryBoxPrizeListStarted.Dispatch("MysteryBoxNormal");
    }

    GameObject PopulateItem(ItemConfigData data, ItemGroupConfigData groupData)
    {
        //if we have one type of item from shop data - search itemLevel in this group for check mark and show/hide item's elements (star for upgradebale);
        GameObject go = InstantiateItemPrefab(data.assets);
        FillItem(go, data, groupData);
        return go;
    }

    GameObject PopulateItemPack(ItemGroupConfigData groupData)
    {
        string sufix = string.Empty;
        if (itemServices.isTemporarilyDisabled(groupData))
            if (generalServices.IsPurchasePromotionActive())
                if (!settingsStateModel.EligibleForPromotion())
                    sufix = "_Disabled";

        GameObject go = InstantiateItemPrefab(groupData.assets, sufix);
        ShopListItem current = go.GetComponent<ShopListItem>();
        current.packPart.SetActive(true);
        //make sorting items by index
        List<ItemConfigData> sortedItems = new List<ItemConfigData>();
        foreach (string itemID in groupData.items)
        {
            ItemConfigData itemData = itemConfigModel.GetItem(itemID);
            bool isUnionOccured = false;

            foreach (ItemConfigData icd in sortedItems)
            {
                if (icd.id == itemData.id) {
                    icd.quantity += itemData.quantity;
                    isUnionOccured = true;
                    break;
                }
            }
            // A copy, so a later union does not change the stored config item.
            if (!isUnionOccured)
                sortedItems.Add(new ItemConfigData { id = itemData.id, index = itemData.index, itemType = itemData.itemType, quantity = itemData.quantity, iapConfigId = itemData.iapConfigId, properties = itemData.properties });
            
        }
        sortedItems.Sort((ItemConfigData x, ItemConfigData y) =>
        {
            if (x.index < y.index)
                return -1;
            else if (x.index > y.index)
                return 1;
            else
                return 0;
        });
        //fill images on pack for each item
        for (int i = 0; i < sortedItems.Count; i++)
        {
            if (sortedItems[i].itemType == ItemType.PackCost && sortedItems[i].index < sortedItems.Count - 1)
            {
                Debug.LogError("PackCost item in items must have highest index in group! Check indexes for item " + sortedItems[i].id);
                break;
            }
            if (sortedItems[i].itemType != ItemType.PackCost)
            {
                foreach (GenericPropertyData p in sortedItems[i].properties)
                {
                    if (p.id == "packImage")
                    {
                        if (i >= current.packImageHolders.Count)
                        {
                            break;
                        }
                        current.packImageHolders[i].transform.parent.gameObject.SetActive(true);
                        current.packQuantityTexts[i].text = "x" + sortedItems[i].quantity.ToString();
                        current.packQuantity.Add(sortedItems[i].quantity);
                        if (p.type == PropertyType.Image)
                        {
                            itemServices.SetImageOnItemHolder(current.packImageHolders[i], p.value + sufix);
                        }
                        else
                        {
                            Debug.LogError("Item image in shop have a wrong type in editor!");
                        }
                    }
                }
            }
            else {
                //set price label
                current.priceLabel.text = billingService.GetLocalizedPriceString(sortedItems[i].iapConfigId);
            }
        }
        foreach (GenericPropertyData p in groupData.properties)
        {
            if (p.id == "title") {
                current.title.text = GameLocalization.Get(p.value);
            }
            if (p.id == "description") {
                current.description.text = GameLocalization.Get(p.value);
            }
            if (p.id == "image") {
                itemServices.SetImageOnItemHolder(current.imageHolder, p.value + sufix);
            }
            
        }

        //set buy button events
        current.buyButton.onClick.AddListener(delegate { OnClickHandlerBuyInStore(groupData.id, string.Empty, true); });

        go.name = groupData.name;

        return go;
    }
    
    void ParentAndSetInitialPosAndScale(GameObject item, GameObject content)
    {
        item.transform.parent = content.transform;
        item.transform.localScale = new Vector3(1, 1, 1);
        item.transform.localPosition = new Vector3(0, 0, 0);
    }

    void AddTutorialElementInShopContent(GameObject item, GameObject scrollContent)
    {
        ParentAndSetInitialPosAndScale(item, scrollContent);
        item.transform.position = tutorialElementPos;
    }

    void AddInShopContent(GameObject item, GameObject scrollContent, bool loadInWrappedInnerContent = false)
    {
        float offset = loadInWrappedInnerContent ? 120 : 0;
        float paddingTop = 15f;
        float initialContentHeight = 0;
        int itemsCount = loadInWrappedInnerContent ? scrollContent.transform.childCount - 1 : scrollContent.transform.childCount;
        //compute height for new scrollcontent
        if (itemsCount > 0) {
            var tempItem = scrollContent.transform.GetChild(scrollContent.transform.childCount -1);
            initialContentHeight = (tempItem.localPosition.y);
        }

        ParentAndSetInitialPosAndScale(item, scrollContent);

        var itemHeight = item.GetComponent<RectTransform>().GetHeight();
        var currentContentHeight = itemsCount > 0 ? Mathf.Abs(initialContentHeight) + itemHeight + paddingTop : offset + paddingTop;
        //set new scroll content height
        var scrollContentHeight = (itemsCount + 1) * (itemHeight + 2 * paddingTop) + offset;
        scrollContent.GetComponent<RectTransform>().SetHeight(scrollContentHeight);

        Vector3 newItemPos = item.transform.localPosition;
        newItemPos.y -= currentContentHeight;
        item.transform.localPosition = newItemPos;


        if (item.name == "MysteryBox") {
            tutorialElementPos = item.transform.position + new Vector3(0, 0.02f, 0);
        }
    }

    bool LoadShopItem(ItemGroupConfigData groupData, GameObject content, bool loadInWrappedInnerContent)
    {
        if ((groupData.id == "ExtraSaleBagOfCoins" && !settingsStateModel.EligibleForPromotion()) || (groupData.id == "ExtraSaleBagOfCoins" && !generalServices.IsPurchasePromotionActive()))
            return false;
        if ((groupData.id == "SupersizedStarterPack" && settingsStateModel.EligibleForPromotion()) || (groupData.id == "SupersizedStarterPack" && !generalServices.IsPurchasePromotionActive()))
            return false;

        if (groupData.items.Count == 0) {
            Debug.LogError("Not found items for this group! groupID = " + groupData.id);
            return false;
        }

        GameObject go = null;
        if (groupData.type == GroupType.PACK) {
            go = PopulateItemPack(groupData);
        } else {
            if (itemServices.GetLevelOfItem(groupData) > groupData.items.Count)
                return false;
            go = PopulateItem(itemServices.GetItemForPopulate(groupData), groupData);
        }

        if (go != null) {
            if (groupData.category == "Tutorial Shop") {
                if (!mapStateModel.IsMysteryBoxTutorialShown() && go.name == "MysteryBoxTutorial") {
                    analytics.TutorialStepStartEvent("MYSTERY_BOX_TUTORIAL");
                    if (currencyStateModel.GetCurrency(Currency.SOFT).value <= 2500)
                        currencyStateModel.IncreaseCurrency(Currency.SOFT, 2500);
                    tutorialMysteryBoxElement = go;
                    AddTutorialElementInShopContent(go, gameObject);
                } else if (!mapStateModel.IsTutorialFirstPowerupUpgradeShown() && go.name == "UpgradeTutorial") {
                    if (currencyStateModel.GetCurrency(Currency.SOFT).value <= 2000)
                        currencyStateModel.IncreaseCurrency(Currency.SOFT, 2000);
                    tutorialUpgradeElement = go;
                    AddTutorialElementInShopContent(go, gameObject);
                }
                return true;
            }

            AddInShopContent(go, content, loadInWrappedInnerContent);
            allItems.Add(groupData.id, go);
            if (go.name == "FbConnect") {
                notConnectedPart = go.transform.Find("NotConnectPart").gameObject.GetComponent<NotConnectedPart>();
            }
            return true;
        }

        Debug.LogError(groupData.category + " item not populated successful! itemID = " + groupData.id);
        return false;
    }

	void MoveDownWrappedContent(GameObject content) {
        float heightOfAllItems = 0;
        foreach (Transform child in content.transform.parent.GetChildren()) {
            heightOfAllItems += child.gameObject.GetComponent<RectTransform>().GetHeight();
        }
        Vector3 newPos = content.transform.localPosition;
        newPos.y -= heightOfAllItems;
        content.transform.localPosition = newPos;
    }

    void CalculateAndSetHeight(GameObject scrollContent, float offset = 0) {
        float heightOfAllItems = 0;
        
        foreach (Transform child in scrollContent.transform.GetChildren()) {
            heightOfAllItems += child.gameObject.GetComponent<RectTransform>().GetHeight();
        }
        heightOfAllItems += offset;
        scrollContent.GetComponent<RectTransform>().SetHeight(heightOfAllItems);
    }

	void LoadByCategory(List<ItemGroupConfigData> allGroupConfigDataList, GameObject scrollContent, string categoryName, bool loadInWrappedInnerContent = false)
    {
        if (loadInWrappedInnerContent) {
            MoveDownWrappedContent(scrollContent);
        }
        foreach (ItemGroupConfigData igcd in allGroupConfigDataList)
        {
            if (igcd.category == categoryName)
            {
                LoadShopItem(igcd, categoryScrollContents[categoryName], loadInWrappedInnerContent);
            }
        }
        if (loadInWrappedInnerContent) {
            CalculateAndSetHeight(scrollContent.transform.parent.gameObject);
        }
    }

    void ChangeCurrencyText()
    {
        int softCurrencyValue = currencyStateModel.GetCurrency(Currency.SOFT).value;
        int hardCurrencyValue = currencyStateModel.GetCurrency(Currency.HARD).value;

        softCurrency.text = ( softCurrencyValue >= 1000 )  ? String.Format("{0:0,0}", softCurrencyValue) : softCurrencyValue.ToString();
    }

    void BuyPowerup(string groupID, string itemID)
    {
        ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig(groupID);
        int prevPowLevel = itemServices.GetLevelOfItem(groupData);
        contactingStoreOverlay.SetActive(true);
        storeManager.BuyItemGroup(groupID).Done(delegate (BuyItemResult result)
            {
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    currencyStateChanged.Dispatch();
                    contactingStoreOverlay.SetActive(false);
                    currentItemLevel = itemServices.GetLevelOfItem(groupData);
                    if(groupData.category != "Tutorial Shop") { // if it isn't the tutorialPowerupUpgrade
                        starForStampShopListItem = allItems[groupID].GetComponent<ShopListItem>();
                    } else {
                        starForStampShopListItem = tutorialUpgradeElement.GetComponent<ShopListItem>();   // if it is, set it for this temporary element
                    }
                    
                    int tempLevel = currentItemLevel - 1;
                    tempLevel = tempLevel < 0 ? 0 : tempLevel;
                    starForStampGameObject = starForStampShopListItem.fullUpgradeStars[tempLevel];
                    starForAnimationStampGameObject.Add(starForStampShopListItem.fullUpgradeStars[tempLevel]);
                    //if we have new level - need to refresh this item
                    RefreshPowerupItem(groupData); // if it is this function needs to update the temporary tutorial powerup or in general no temporary power up
                
                    #region Analytics Report
                    int currentPowLevel = itemServices.GetLevelOfItem(groupData);
                    analytics.SkillUpgradedEvent(prevPowLevel, currentPowLevel, groupID, itemID);
                    #endregion

                    AnalyticsTransactionReport(groupID, itemID);
                }
                else {
                    ShowNotificationPopup(result.resultCode, groupID, itemID);
                    contactingStoreOverlay.SetActive(false);
                }
            });
    }

    void RefreshPowerupItem(ItemGroupConfigData groupData) {
        if (groupData.category != "Tutorial Shop") {
            RefillItem(groupData);
        } else {
            Destroy (tutorialUpgradeElement);
            mapStateModel.SetTutorialFirstPowerupUpgradeShown();
            //get itemID & itemGroupID from properties
            string itemID = string.Empty, itemGroupID = string.Empty;
            foreach (GenericPropertyData g in groupData.properties) {
                if (g.id == "itemGroupForUpgrade") {
                    itemGroupID = g.value;
                }
                if (g.id == "itemForUpgrade") {
                    itemID = g.value;
                }
            }
            starForAnimationStampGameObject.Clear();

            BuyPowerup(itemGroupID, itemID);
        }
    }

	void RefillItem(ItemGroupConfigData groupData) {
        GameObject itemForRefill = allItems[groupData.id];
        ItemConfigData itemData = itemServices.GetItemForRefreshOrUnlock(groupData);
        FillItem(itemForRefill, itemData, groupData, true);
    }

    void RefreshAllItems()
    {
        foreach (KeyValuePair<string, GameObject> kv in allItems)
        {
            ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig(kv.Key);

            if (groupData.type != GroupType.PACK)
            {
                ItemConfigData itemData = itemConfigModel.GetItem(kv.Value.name);
                FillItem(kv.Value, itemData, groupData, true);
            }
        }
    }

    void BuySingleUse(string groupID, string itemID)
    {
        contactingStoreOverlay.SetActive(true);
        storeManager.BuyItem(itemID).Done(delegate (BuyItemResult result)
            {
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    currencyStateChanged.Dispatch();
                    contactingStoreOverlay.SetActive(false);
                    RefreshSingleUseItem(groupID, itemID);
                    AnalyticsTransactionReport(groupID, itemID);
                    if (groupID != "MysteryBox" && groupID != "MysteryBoxTutorial") {
                        ShowNotificationPopup(result.resultCode, groupID, itemID);
                    } if (groupID == "MysteryBoxTutorial") {
                        mapStateModel.SetMysteryBoxTutorial();
                        mysteryBoxTutorialBought.Dispatch();
                        analytics.TutorialStepCompleteEvent ("MYSTERY_BOX_TUTORIAL");
                    }
                }
                else
                {
                    ShowNotificationPopup(result.resultCode, groupID, itemID);
                    contactingStoreOverlay.SetActive(false);
                }
            });
    }

    void RefreshSingleUseItem(string groupID, string itemID) {    
        if (groupID == "MysteryBox" || groupID == "MysteryBoxTutorial") { 
            ItemConfigData openMysteryBoxItemData = itemConfigModel.GetItem(itemID);
            openMysteryBoxSignal.Dispatch(openMysteryBoxItemData);
        } else if (groupID == "MaxOutHearts") {
            energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
            RefreshMaxOutHeartsIfNecessary();
        } else {
            singleUseItemQuantuityChanged.Dispatch(groupID, itemID);
        }
    }

    void BuyPackIAPItem(string groupID)
    {
        if (!networkCheck.HasInternetConnection()) {
            networkCheck.ShowNoConnectionPopup();
            return;
        }
        ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig(groupID);
        contactingStoreOverlay.SetActive(true);
        storeManager.BuyItemGroup(groupID).Done(delegate (BuyItemResult result)
            {
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    RefreshPackIAPItem(groupData);
                    string promotingStartTime = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty)).ToLongDateString();
                    string promotingEndTime = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty)).ToLongDateString();
                    if (groupID == "PromotionCostumeAvalanche") {
                        analytics.SalesPurchaseButton(promotingStartTime , promotingEndTime, "COSTUMEAVALANCHE", PromotingPurchasingManager.Origin.SHOP.ToString());
                    } else if (groupID == "SupersizedStarterPack") {
                        analytics.SalesPurchaseButton(promotingStartTime , promotingEndTime, "SUPERSIZED_STARTER_PACK", PromotingPurchasingManager.Origin.SHOP.ToString());
                    } else if (groupID == "ExtraSaleBagOfCoins") {
                        analytics.SalesPurchaseButton(promotingStartTime , promotingEndTime, "SUPERDISCOUNT", PromotingPurchasingManager.Origin.SHOP.ToString());
                    }
                    contactingStoreOverlay.SetActive(false);
                }

                ShowNotificationPopup(result.resultCode, groupID);
            });
    }

    void RemoveCostumeAvalanchePromotionItem(ItemGroupConfigData groupData) {
        if (groupData.category == "PromotionCostumes") {
            if (allItems.ContainsKey(groupData.id)) {
                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(allItems[groupData.id].GetComponent<ShopListItem>().imageHolder);
                Destroy(allItems[groupData.id]);
                contentUpgradesCostumes.SetActive(false);     
                Destroy (contentUpgradesCostumes);
                allItems.Remove(groupData.id);
                for (int i = 0; i < contentUpgrades.childCount; i++) { // move items UP
                    MoveItemUP(contentUpgrades.GetChild(i));
                }
                DecreaseHeightForContent(contentUpgrades);
            }
        }
    }

    void MoveItemUP(Transform itemTransform, float offset = 450f) {
        Vector3 itemPosition = new Vector3();
        itemPosition = itemTransform.localPosition;
        itemPosition.y += offset;
        itemTransform.localPosition = itemPosition;
    }

    void DecreaseHeightForContent (RectTransform contentRecttransform, float offset = 450) {
        float height = contentRecttransform.GetHeight();
        height -= offset;
        contentRecttransform.SetHeight(height);
    }

    void RemoveSupersizedPackPromotionItem(ItemGroupConfigData groupData) {
        if (groupData.category == "Boost" && groupData.id == "SupersizedStarterPack") {
            if (allItems.ContainsKey(groupData.id)) {
                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(allItems[groupData.id].GetComponent<ShopListItem>().imageHolder);
                allItems[groupData.id].SetActive(false);
                allItems.Remove(groupData.id);

                DecreaseHeightForContent(contentUpgradesBoosts.GetComponent<RectTransform>());
                MoveItemUP(contentUpgradesSingleUse.transform, 338); // move item up by 338
                MoveItemUP(contentUpgradesPowerups.transform, 338);

                DecreaseHeightForContent(contentUpgrades, 338);

                ItemGroupConfigData oldItemGroupData = itemGroupConfigModel.GetConfig(itemServices.GetPropertyFromItemGroupDataById(groupData, "oldItemGroupIDForPromotion"));
                if (oldItemGroupData != null)
                    EnebleOrdinaryStartPack(oldItemGroupData);
            }
        }
    }

    void EnebleOrdinaryStartPack (ItemGroupConfigData itemGroupData) {
        ShopListItem promoData = allItems[itemGroupData.id].GetComponent<ShopListItem> ();
        promoData.buyButton.GetComponent<Image> ().sprite = greenButton;
        promoData.buyButton.interactable = true;
        for (int i = 0; i < promoData.packPart.transform.childCount; i++) {
            promoData.packPart.transform.GetChild (i).gameObject.GetComponent<Image> ().sprite = blueBox;
            promoData.packPart.transform.GetChild (i).gameObject.GetComponent<Image> ().color = Color.white;
        }
        for (int i = 0; i < promoData.packImageHolders.Count - 1; i++) {
            promoData.packImageHolders [i].transform.GetChild (0).GetComponent<Image> ().color = Color.white;
        }
        promoData.imageHolder.transform.GetChild (0).GetComponent<Image> ().color = Color.white;
        promoData.bannerImage.sprite = purpleBanner;
    }

    void RemoveSuperDiscountItem () {
        ItemGroupConfigData itemGroupDataForPlusSaleBagOfCoins = itemGroupConfigModel.GetConfig("ExtraSaleBagOfCoins");
        if (itemGroupDataForPlusSaleBagOfCoins.category == "Store") {
            if (allItems.ContainsKey(itemGroupDataForPlusSaleBagOfCoins.id)) {
                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(allItems[itemGroupDataForPlusSaleBagOfCoins.id].GetComponent<ShopListItem>().imageHolder);
                allItems[itemGroupDataForPlusSaleBagOfCoins.id].SetActive(false);
                allItems.Remove(itemGroupDataForPlusSaleBagOfCoins.id);

                for (int i = 0; i < contentStore.childCount; i++) {
                    if (i > 2) {
                        MoveItemUP(contentStore.GetChild(i), 338);
                    }
                }
            }
        }
        ItemGroupConfigData oldItemGroupData = itemGroupConfigModel.GetConfig(itemServices.GetPropertyFromItemGroupDataById(itemGroupDataForPlusSaleBagOfCoins, "oldItemIDForPromotion"));
        if (oldItemGroupData != null && !allItems.ContainsKey(oldItemGroupData.id))
            LoadShopItem(oldItemGroupData, contentStore.gameObject, false);
    }

    void RemoveBagOfCoins () {
        ItemGroupConfigData itemGroupDataBagOfCoins = itemGroupConfigModel.GetConfig("BagOfCoins");
        if (itemGroupDataBagOfCoins.category == "Store For Promotion") {
            
            if (allItems.ContainsKey(itemGroupDataBagOfCoins.id)) {
                ShopListItem currentItemView = allItems[itemGroupDataBagOfCoins.id].GetComponent<ShopListItem>();
                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(currentItemView.imageHolder);
                allItems[itemGroupDataBagOfCoins.id].SetActive(false);
                allItems[itemGroupDataBagOfCoins.id].transform.parent = contentStore.transform.parent;  
                allItems.Remove(itemGroupDataBagOfCoins.id);

                for (int i = 0; i < contentStore.childCount; i++) {
                    if (contentStore.GetChild(i).gameObject.name == "BagOfCoins") {
                        MoveItemUP(contentStore.GetChild(i), 338);
                    }
                }
            }
        }
    }

    void OnPromotionPurchasePeriodJustFinished() {
        
        ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig("SupersizedStarterPack");
        RemoveSupersizedPackPromotionItem(itemGroupData);

        itemGroupData = itemGroupConfigModel.GetConfig("PromotionCostumeAvalanche");
        RemoveCostumeAvalanchePromotionItem(itemGroupData);

        RemoveSuperDiscountItem();
    }

    void OnCampaignPeriodJustFinished() {
        SetMysteryBoxImageFromHolder();
    }

    GenericPropertyData mysteryBoxProperty;
    ShopListItem mysteryBoxShopListItem;
    void SetMysteryBoxImage(GenericPropertyData property, ShopListItem shopListItem) {
        mysteryBoxProperty = property;
        mysteryBoxShopListItem = shopListItem;
        SetMysteryBoxImageFromHolder();
    }

    void SetMysteryBoxImageFromHolder() {
        if (generalServices.IsCampaignPromotionActive(true) && (mysteryBoxProperty.value == "mystery_box_single_use")) {
            itemServices.SetImageOnItemHolder(mysteryBoxShopListItem.imageHolder, "christmas_" + mysteryBoxProperty.value);
        } else {
            itemServices.SetImageOnItemHolder(mysteryBoxShopListItem.imageHolder, mysteryBoxProperty.value);
        }
    }
	
    void RearangeShopPromotionItems () {
        ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig("SupersizedStarterPack");
        RemoveSupersizedPackPromotionItem(itemGroupData);

        RemoveBagOfCoins ();

        //Load new item in shop
        if (!allItems.ContainsKey("ExtraSaleBagOfCoins")) {
            ItemGroupConfigData itemGroupDataForPlusSaleBagOfCoins = itemGroupConfigModel.GetConfig("ExtraSaleBagOfCoins");
            LoadShopItem(itemGroupDataForPlusSaleBagOfCoins, contentStore.gameObject, false);
            CalculateAndSetHeight(contentStore.gameObject, 100f);
        }
    }

    void RefreshPackIAPItem(ItemGroupConfigData groupData)
    {
        RearangeShopPromotionItems();

        RemoveCostumeAvalanchePromotionItem(groupData);
        RefreshAllItems(); 
        currencyStateChanged.Dispatch();
    }

    void BuyStoreSingleIAPItem(string groupID, string itemID)
    {
        if (!networkCheck.HasInternetConnection()) {
            networkCheck.ShowNoConnectionPopup ();
            return;
        }
        contactingStoreOverlay.SetActive (true);
        storeManager.BuyItem(itemID).Done(delegate (BuyItemResult result)
            {
                if (result.resultCode == BuyItemResultCode.Success) {
                    currencyStateChanged.Dispatch();
                    RearangeShopPromotionItems();
                    AnalyticsTransactionReport(groupID, itemID);
                }
                ShowNotificationPopup(result.resultCode, groupID);
            });
    }

    void BuyItemForCurrency(string groupID, string itemID)
    {
        contactingStoreOverlay.SetActive(true);
        storeManager.BuyItem(itemID).Done(delegate (BuyItemResult result)
            {
                if (result.resultCode == BuyItemResultCode.Success) {
                    ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig(groupID);
                    GameObject itemToFill = allItems[groupID];
                    ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
                    FillItem(itemToFill, itemConfigData, itemGroupData, true);
                    currencyStateChanged.Dispatch();
                    ShowNotificationPopup(result.resultCode, groupID, itemID);
                    AnalyticsTransactionReport(groupID, itemID);
                }
                else
                {
                    ShowNotificationPopup(result.resultCode, groupID, itemID);
                }
                contactingStoreOverlay.SetActive(false);
            });
    }

    void RefreshStoreSingleIAPItem()
    {
        currencyStateChanged.Dispatch();
    }

    void BuyFreeItem(string groupID, string itemID)
    {
        if (!networkCheck.HasInternetConnection()) {
            networkCheck.ShowNoConnectionPopup();
            return;
        }
        ItemConfigData itemData = itemConfigModel.GetItem(itemID);

        if (itemData.itemType == ItemType.Reward)
        {
            string url = itemServices.GetUrlForFreeItem(itemData);
            if (url != string.Empty)
            {
                Application.OpenURL(url);
            }
            if (!inventoryStateModel.HasItem(itemID))
            {
                RewardItemConfigData rd = rewardItemConfigModel.GetItemById(itemData.itemTypeKey);
                rewardService.CollectReward(rd.rewardConfigId);
                rewardStateModel.ClaimReward(rd.rewardConfigId, rd.id);
                ChangeCurrencyText();

                storeManager.BuyItem(itemID).Done(delegate (BuyItemResult result)
                {
                    if (result.resultCode == BuyItemResultCode.Success)
                    {
                        RefreshFreeItem(groupID);
                        AnalyticsTransactionReport(groupID, itemID);
                    }
                    else
                    {
                        Debug.LogError("+++ resultCode is " + result.resultCode);
                    }
                });
            }
        }
        else {
            Debug.LogError("Item " + itemID + " have a wrong ItemType, it must be Reward !");
        }
    }

    void RefreshFreeItem( string groupID ) {
        GameObject itemForRefresh = allItems[groupID];
        ShopListItem current = itemForRefresh.GetComponent<ShopListItem>();
        current.buyButton.gameObject.SetActive(false);
        current.claimedButton.gameObject.SetActive(true);
    }

    void BuyRVItem(string groupID, string itemID)
    {
        if (!networkCheck.HasInternetConnection()) {
            networkCheck.ShowNoConnectionPopup();
            gameObject.SetActive(true);
            return;
        }
        ItemConfigData itemData = itemConfigModel.GetItem(itemID);

        GameObject rvItem = allItems[groupID];
        RewardItemConfigData rd = rewardItemConfigModel.GetItemById(itemData.itemTypeKey);

        foreach (GameElementData ged in rd.rewards) {
            requestRewardedAdsSignal.Dispatch(ged);
            break;
        }
        AnalyticsTransactionReport(groupID, itemID);
    }

    void BuyTutorialMysteryBoxItem(string groupID, string itemID) {
        Destroy (tutorialMysteryBoxElement);
        BuySingleUse(groupID, itemID);
    }

    void BuyTutorialUpgradeItem(string groupID, string itemID) {
        powerupUpgradedFirstTimeInShop.Dispatch();
        BuyPowerup(groupID, itemID);
    }

    void RefreshRewardVideoItem()
    {
        StartCoroutine(DelayedChangeCurrencyText(1));
    }

    IEnumerator DelayedChangeCurrencyText(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChangeCurrencyText();
        CheckIsVideoReadyAndSetElementsForBuyButton();
    }

    void ShowNotificationPopup(BuyItemResultCode resultCode, string groupID, string itemID = "")
    {
        string insufficientCurrencyType = string.Empty;
        if (itemID != string.Empty)
        {
            ItemConfigData itemData = itemConfigModel.GetItem(itemID);
            if (itemData.costs.Count > 0)
                insufficientCurrencyType = itemData.costs[0].key;
        }
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked),true,true);
        buyNotificationPopupStarted.Dispatch(resultCode, groupID, insufficientCurrencyType);
    }

    void AddNewUnlockedItemsIfExist() {
        if (newUnlockedItems.Count > 0)
        {
            foreach (string id in newUnlockedItems)
            {
                ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig(id);
                if (itemServices.isUpgradebale(itemGroupData)) {
                    RefreshPowerupItem(itemGroupData);
                } else if (itemGroupData.category == "Single Use") {
                    RefillItem(itemGroupData);
                } else {
                    bool isNestedItem = false;
                    if ((itemGroupData.category == "Boost") || (itemGroupData.category == "Single Use") || (itemGroupData.category == "Powerup")) {
                        isNestedItem = true;
                    }
                    LoadShopItem(itemGroupData, categoryScrollContents[itemGroupData.category], isNestedItem);
                    if (isNestedItem) {
                        CalculateAndSetHeight(categoryScrollContents[itemGroupData.category].transform.parent.gameObject);
                    }
                }
            }
            newUnlockedItems.Clear();
        }
    }

    void GoToStoreTab(string insufficientCurrencyType)
    {
        if (pressedTab != ShopTabs.STORE){
			EnableTab(ShopTabs.STORE);
        }
			
        Currency itemCurrency = (Currency)Enum.Parse(typeof(Currency), insufficientCurrencyType);
        if (itemCurrency == Currency.SOFT) {
            scrollList.normalizedPosition = new Vector2(0, 1);
        } else if (itemCurrency == Currency.HARD) {
            scrollList.normalizedPosition = new Vector2(0, 0);
        }
    }

    void AnalyticsTransactionReport(string groupID, string itemID)
    {
        #region Analytics Report
        ItemConfigData item = itemConfigModel.GetItem(itemID);
        int virtualCurrencyAmount = 0; string virtualCurrencyName = string.Empty;
        if (item.costs.Count > 0)
        {
            virtualCurrencyAmount = item.costs[0].value;
            virtualCurrencyName = item.costs[0].key;
        }
        analytics.TransactionEvent(itemID, item.quantity, itemID, item.itemType.ToString(), virtualCurrencyAmount, virtualCurrencyName, "GRIND", itemID, "PURCHASE");
        #endregion
    }


    #region Buttons Click Events
    #region Facebook
    public void OnClickHandlerFbConnect()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        if (!generalServices.FacebookIsLoggedInAndVerified()) {
            //if we dont have Inventory item FbConnect => show prompt popup if not -> FbLogin
            if (!inventoryStateModel.HasItem("FbConnect")) {
                modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked),true,true);
                promptModalStarted.Dispatch(true, false);
            }
            else {
                facebookService.Login();
            }
        }
    }
    #endregion Facebook


    public void OnClickHandlerClose()
    {
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardTokenImgHolder);
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardUnlockItemImageHolder);
        openShop = false;
        shopClosedSignal.Dispatch();
        gameObject.GetComponent<AppModalView>().Close();
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        ShopOpenedFrom = "MAP";
    }

    public void OnClickHandlerUpgrades() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (refreshAllUpgrades) {
            RefreshAllItems();
            refreshAllUpgrades = false;
        }
        EnableTab(ShopTabs.UPGRADES);
    }

    public void OnClickHandlerFreeStuff()
    {

		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		EnableTab(ShopTabs.FREE_STUFF);
    }

    public void OnClickHandlerStore()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        EnableTab(ShopTabs.STORE);
    }

    public void OnClickHandlerSoftCurrencyPlus()
    {
        ShopOpenedFrom = "STORE_OPEN_FROM_COIN_BAR";
        GoToStoreTab("SOFT");
    }

    public void OnClickHandlerHardCurrencyPlus()
    {
        GoToStoreTab("HARD");
    }

    public void OnClickHandlerBuyInStore(string groupID, string itemID, bool packItem = false)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig(groupID);
        #region Powerup
        if (itemGroupData.category == "Powerup")
        {
            BuyPowerup(groupID, itemID);
        }
        #endregion

        #region Single Use
        else if (itemGroupData.category == "Single Use") {
                BuySingleUse(groupID, itemID);
        }
        #endregion

        #region Lives IAP || Store IAP || Sale news Item
        else if (itemGroupData.category == "Boost" || itemGroupData.category == "Store" || itemGroupData.category == "Store For Promotion" || (itemGroupData.category == "PromotionCostumes"))
        {
            if (itemID != string.Empty)
            {
                ItemConfigData itemData = itemConfigModel.GetItem(itemID);
                if (itemData.iapConfigId != string.Empty && itemData.iapConfigId != "EMPTY")
                {
                    BuyStoreSingleIAPItem(groupID, itemID);
                }
                else
                {
                    BuyItemForCurrency(groupID, itemID);
                }
            }
            else
            {
                BuyPackIAPItem(groupID);
            }
        }
        #endregion

        #region Free FX
        else if (itemGroupData.category == "Free")
        {
            BuyFreeItem(groupID, itemID);
        }
        #endregion

        #region RV
        else if (itemGroupData.category == "RewardVideo")
        {
            BuyRVItem(groupID, itemID);
        }

        #endregion

        else if (itemGroupData.category == "Tutorial Shop") {
            if (itemGroupData.id == "MysteryBoxTutorial") {
                BuyTutorialMysteryBoxItem (groupID, itemID);
            } else if (itemGroupData.id == "UpgradeTutorial") {
                BuyTutorialUpgradeItem (groupID, itemID);
            }
        }
        ReportAchievementData();
            
    }

    void ReportAchievementData()
    {
#if !UNITY_IOS

        numberOfPowerups = 0;
        powerupsWithFiveStars = 0;

        var groups = itemGroupConfigModel.GetAllGroups();
        foreach (ItemGroupConfigData g in groups)
        {
            if (g.category == "Powerup")
            {
                numberOfPowerups++;

                if (itemServices.GetLevelOfItem(g) == 5)
                {
                    powerupsWithFiveStars++;

                    switch (g.GetId())
                    {
                        case "Odie":         achievementManager.IncreaseProgress("Frenemies", 1); break;
                        case "Invisibility": achievementManager.IncreaseProgress("See_Through_You", 1); break;
                        case "Pookie":       achievementManager.IncreaseProgress("Cuddling_You_Softly", 1); break;
                        case "Timefreeze":   achievementManager.IncreaseProgress("Cold_Leftovers", 1); break;
                        case "Lasagna":      achievementManager.IncreaseProgress("Lord_of_Lasagna", 1); break;
                        default: break;
                    }
                }
            }
        }

        if (numberOfPowerups == powerupsWithFiveStars)
        {
            achievementManager.IncreaseProgress("Power_Hungry", 1);
        }

#endif
    }

    #endregion Buttons Click Events

    #region Shop Events
    void OnShopModalStarted(ShopTabs forcedTab, string insufficientCurrencyType)
    {

        if ((allItems.Count > 0) && modelUpdated) {
            RefreshAllItems();
            modelUpdated = false;
        }

        AddNewUnlockedItemsIfExist();
        
        this.forcedTab = forcedTab;
        this.insufficientCurrencyType = insufficientCurrencyType;
        if (forcedTab != ShopTabs.NONE) {
            EnableTab(forcedTab);
        } else {
            ReportShopToAnalytics(forcedTab.ToString(), forcedTab.ToString(), "SHOP");
        }

        if (!inventoryStateModel.HasItem("MysteryBoxTutorial")) {
            analytics.TutorialStepCompleteEvent("MAP_SHOP_IS_OPEN");
        }
        mapConfigData = mapConfigModel.GetMapConfigById("Default");

        #region  Shop population
        
        if (categoryScrollContents.Count == 0) {

            itemServices.Init();

            //dictionary addition
            categoryScrollContents.Add("PromotionCostumes", contentUpgradesCostumes);
            categoryScrollContents.Add("Boost", contentUpgradesBoosts);
            categoryScrollContents.Add("Single Use", contentUpgradesSingleUse);
            categoryScrollContents.Add("Powerup", contentUpgradesPowerups);
            categoryScrollContents.Add("RewardVideo", contentFreeStuff.gameObject);
            categoryScrollContents.Add("Free", contentFreeStuff.gameObject);
            categoryScrollContents.Add("Store", contentStore.gameObject);
            categoryScrollContents.Add("Store For Promotion", contentStore.gameObject);

            List<ItemGroupConfigData> allGroups = itemGroupConfigModel.GetAllGroups();
            itemServices.SortGroupListItems(allGroups, ItemServices.SortOrder.ASC);
#if UNITY_ANDROID
            if (generalServices.IsPurchasePromotionActive() && !itemServices.HasAllCostumesInInventory()) {
                LoadByCategory(allGroups, contentUpgradesCostumes, "PromotionCostumes", true);
            } else {
                contentUpgradesCostumes.SetActive(false);
            }
#else 
            contentUpgradesCostumes.SetActive(false);
#endif
            LoadByCategory(allGroups, contentUpgradesBoosts, "Boost", true);
            LoadByCategory(allGroups, contentUpgradesSingleUse, "Single Use", true);
            LoadByCategory(allGroups, contentUpgradesPowerups, "Powerup", true);
            
            LoadByCategory(allGroups, contentFreeStuff.gameObject, "RewardVideo");
            LoadByCategory(allGroups, contentFreeStuff.gameObject, "Free");
            LoadByCategory(allGroups, contentStore.gameObject, "Store");
            if (!generalServices.IsPurchasePromotionActive() || !settingsStateModel.EligibleForPromotion()) {
                LoadByCategory(allGroups, contentStore.gameObject, "Store For Promotion"); 
            }
        }

        if (!generalServices.IsPurchasePromotionActive() || itemServices.HasAllCostumesInInventory()) {
            ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig("PromotionCostumeAvalanche");
            RemoveCostumeAvalanchePromotionItem(itemGroupData);
        }

        if (!generalServices.IsPurchasePromotionActive() || settingsStateModel.EligibleForPromotion()) {
            ItemGroupConfigData itemGroupData = itemGroupConfigModel.GetConfig("SupersizedStarterPack");
            RemoveSupersizedPackPromotionItem(itemGroupData);
        }

        if (categoryScrollContents.Count > 0 && settingsStateModel.EligibleForPromotion() && !allItems.ContainsKey("ExtraSaleBagOfCoins")) {
            RemoveBagOfCoins();
            ItemGroupConfigData itemGroupDataForPlusSaleBagOfCoins = itemGroupConfigModel.GetConfig("ExtraSaleBagOfCoins");
            LoadShopItem(itemGroupDataForPlusSaleBagOfCoins, contentStore.gameObject, false);
            CalculateAndSetHeight(contentStore.gameObject, 100f);
        }
        
        #endregion Shop population

        #region Set Currency Texts and refresh RV item and return image from holder for not connected part reward 
        generalServices.SetFbRewardsInShopItem(notConnectedPart.rewardSoftCurrencyNumberText, notConnectedPart.rewardHardCurrencyNumberText, notConnectedPart.rewardTokenImgHolder, notConnectedPart.rewardTokenNumberText, notConnectedPart.rewardUnlockItemImageHolder, notConnectedPart.rewardUnlockItemText);
        ChangeCurrencyText();
        CheckIsVideoReadyAndSetElementsForBuyButton();
		#endregion Set Currency Texts and refresh RV item

        updater -= OpenShopInNextFrame;
        updater += OpenShopInNextFrame;
    }

    void ScrollOnItemForUpgrade()
    {
        scrollList.verticalNormalizedPosition -= Time.deltaTime / 2;
        if (scrollList.verticalNormalizedPosition <= 0.455f)
        {
            updater -= ScrollOnItemForUpgrade;
            scrollList.verticalNormalizedPosition = 0.455f;
            tutorialUpgradeElement.SetActive(true);
        }
    }

    void ReportShopToAnalytics(string shopID, string shopNAME, string shopTYPE) {
        analytics.ShopEnteredEvent(shopID, shopNAME, shopTYPE, ShopOpenedFrom );
    }

    void OnShopPopupAnimationInFinished()
    {
    }

    void OnShopPopupAnimationOutFinished()
    {
    }

    void OnCurrencyStateChanged()
    {
        ChangeCurrencyText();
    }

    void OnNewStuffUnlocked(string groupID)
    {
        newUnlockedItems.Add(groupID);
    }

    void OnSingleUseItemQuantuityChanged(string groupID, string itemID)
    {
        GameObject item = allItems[groupID];
        if (item == null)
            Debug.LogError("For this groupID: " + groupID + " not exist item in shop!");
        ShopListItem shopItem = item.GetComponent<ShopListItem>();
        int newQuantityValue = inventoryStateModel.GetQuantity(itemID);
        shopItem.quantityLabel.text = "YOU HAVE: " + newQuantityValue.ToString();
    }

    void OnRewardedAdResultSignal(bool watch, GameElementData reward)
    {
        if (watch && reward.type == GameElementType.Currency) {
            gameElementsData.Clear();
            gameElementsData.Add(reward);
            collectGameElementsSignal.Dispatch(gameElementsData);
            analytics.RVWatchedEvent("SHOP WATCH VIDEO FOR REWARD");
            ShowNotificationPopup(BuyItemResultCode.Success, "FreeVideo");
            RefreshRewardVideoItem();
        }
    }

    void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {
        if (contactingStoreOverlay != null && contactingStoreOverlay.activeSelf)
        {
            contactingStoreOverlay.SetActive(false);
        }

        if (resultCode == BuyItemResultCode.InsufficientCurrency)
        {
            GoToStoreTab(insufficientCurrencyType);
        }
        RefreshAllItems();
        currencyStateChanged.Dispatch();
    }

    void OnSocialLoginCompletedSignal(bool status, string msg)
    {
        if (status)
        {
            RefreshFreeItem("FbConnect");
            refreshAllUpgrades = true;
        }
    }

	bool modelUpdated = false;

    void OnModelSyncCompletedSignal()
	{
		modelUpdated = true;
    }

    void OnRestorePurchaseClicked()
    {
        Debug.LogError("++++ (infolog devuser) shop OnRestorePurchaseClicked");
        modelUpdated = true;
    }
	#endregion
}
