/*
 * Shows one of three promotional purchase offers and runs its purchase flow. When the started
 * signal carries a PromotingType, the popup shows the matching panel and reads its group or item
 * IDs from the general parameters. It then fills the quantity texts and localized store prices and
 * plays the in animation. Each buy button checks connectivity and asks the store manager to buy.
 * On success it dispatches the currency and purchase signals and sends analytics, and every result
 * opens the shop notification popup. Close, back press, or a notification that closes after a
 * successful purchase plays the out animation. The out-finished handler then records the level
 * index, reports a close and closes the modal.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;
using strange.extensions.mediation.impl;

public class ModalPopupPromotingPurches : BaseModalView, IBackButtonListener
{
    /// <summary>
    /// Selects the panel to show and the parameter keys to read; its name also becomes the campaign
    /// name in analytics.
    /// </summary>
    public enum PromotingType
    {
        SUPERSIZED_STARTER_PACK,
        SUPERDISCOUNT,
        COSTUMEAVALANCHE
    }


    public Text titleText;
    public Text realMoneyPrice;
    public GameObject price1, price2,price3,price4;
    private ItemGroupConfigData itemGroupData;
    private ItemConfigData itemConfigData;
    public Animator anim;

    public GameObject supersizedPanel;
    public GameObject superdiscountPanel;
    public GameObject costumeAvalanchePanel;
    public Text allCostumesTitleText;
    public Text allCostumesSubTitleText;
    public Text allCostumesPriceText;
    public Text allCostumesMarkerText;
    public Text allCostumesEndInText;
    public Text allCostumesPurchaseButtonText;

    public Text supersizedTitleText;
    public Text supersizedSubTitleText;
    public Text supersizedCoinsOldQtyText;
    public Text supersizedCoinsNewQtyText;
    public Text supersizedTokensOldQtyText;
    public Text supersizedTokensNewQtyText;
    public Text supersizedBonusCostumeText;
    public Text supersizedEndsInText;
    public Text supersizedPurchaseButtonText;
    public Text supersizedPriceText;
    public Text supersizedMarkerText;

    public Text superdiscountTitleText;
    public Text superdiscountMarkerText;
    public Text superdiscountQtyText;
    public Text superdiscountEndsInText;

    public Text superdiscountPriceText;
    public Text superdiscountOldPriceText;

    /// <summary>
    /// Defaults replaced by Translate. The tokens suffix is used as a string.Format pattern, so its
    /// localized text needs {0} for the quantity to appear.
    /// </summary>
    private string supersizedCoinsQtySufix = "coins";
    private string supersizedTokensQtySufix = "Tom";
    private string groupID = string.Empty;
    private string itemID = string.Empty;
    /// <summary>
    /// Store ids for the current and old prices, set by PreparePopupForShow; they are fields, so
    /// values persist across later shows.
    /// </summary>
    private string iapConfigIdForPrice = string.Empty;
    private string iapConfigIdForOldPrice = string.Empty;
    /// <summary>
    /// Working list of merged items, reassigned for the new group and then the old group.
    /// </summary>
    List<ItemConfigData> searchItems = new List<ItemConfigData>();
    /// <summary>
    /// Set on each show to the PromotingType name, e.g. "SUPERDISCOUNT", and sent with the close
    /// analytics event.
    /// </summary>
    private string campaignName = string.Empty;

    [Inject]
    public NetworkCheck networkCheck { get; set; }
    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }
    [Inject]
    public BuyNotificationPopupStarted buyNotificationPopupStarted { get; set; }
    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject]
    public PromotionPurchaseComplete promotionPurchaseComplete { get; set; }
    [Inject]
    public IStoreManager storeManager { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public PromotingPurchesPopupStarted promotingPurchesPopupStarted { get; set; }
    [Inject]
    public PromotingPurchesPopupAnimationOutFinished promotingPurchesPopupAnimationOutFinished { get; set; }
    [Inject]
    public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }
    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public IBillingService billingService { get; set; }
    [Inject] 
    public DeltaDNAEventsService analytics { get; set; }
    /// <summary>
    /// This instance is read only for the promotion start and end times in the buy callbacks.
    /// </summary>
    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel { get; set; }
    
    /// <summary>
    /// Runs once from Awake, so the suffixes are localized before any offer is prepared.
    /// </summary>
    private void Translate()
    {
        allCostumesTitleText.text = GameLocalization.Get("promotionAllCostumesTitle");
        allCostumesSubTitleText.text  = GameLocalization.Get("promotionAllCostumesSubtitle");
        allCostumesMarkerText.text = GameLocalization.Get("promotionAllCostumesMarkerText");
        allCostumesEndInText.text = GameLocalization.Get("availableEventPopupTitleEnd");
        allCostumesPurchaseButtonText.text = GameLocalization.Get("commonPurchase");

        supersizedTitleText.text = GameLocalization.Get("promotionSupersizedTitle");
        supersizedSubTitleText.text = GameLocalization.Get("promotionSupersizedSubTitle");
        supersizedEndsInText.text = GameLocalization.Get("availableEventPopupTitleEnd");
        supersizedPurchaseButtonText.text = GameLocalization.Get("commonPurchase");
        
        supersizedCoinsQtySufix = GameLocalization.Get("commonCoins");
        supersizedTokensQtySufix = GameLocalization.Get("commonTokens");
        supersizedBonusCostumeText.text = GameLocalization.Get("promotionSupersizedBonusCostume");
        supersizedMarkerText.text = GameLocalization.Get("promotionSupersizedMarkerText");

        superdiscountTitleText.text = GameLocalization.Get("promotionSuperdiscountTitleText");
        superdiscountMarkerText.text = GameLocalization.Get("promotionSuperdiscountMarkerText");
        superdiscountQtyText.text = GameLocalization.Get("promotionSuperdiscountQtyText");
        superdiscountEndsInText.text = GameLocalization.Get("availableEventPopupTitleEnd");
    }

    protected override void Awake()
    {
        base.Awake();
        Translate();
        // The started listener lives from Awake to OnDestroy, while the animation listeners follow
        // AddListeners and RemoveListeners.
        promotingPurchesPopupStarted.AddListener(OnPromotingPurchesPopupStarted);
        
    }


    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        //Unsubscribe from all events
        promotingPurchesPopupStarted.RemoveListener(OnPromotingPurchesPopupStarted);
        // Also drops the animation listeners, so no handler remains on a destroyed popup.
        promotingPurchesPopupAnimationOutFinished.RemoveListener(OnPromotingPurchesPopupAnimationOutFinished);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
    }

    /// <summary>
    /// Adds both out-animation listeners on top of the base class's own listeners.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();
        // Listeners for handling state model response
        promotingPurchesPopupAnimationOutFinished.AddListener(OnPromotingPurchesPopupAnimationOutFinished);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        // Remove Listeners

        promotingPurchesPopupAnimationOutFinished.RemoveListener(OnPromotingPurchesPopupAnimationOutFinished);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);

    }
    
    private void Update()
    {

    }

    /// <summary>
    /// With an itemID, the first cost's key becomes the insufficient currency type; an empty itemID
    /// or no costs leaves it empty. Callers here pass only the group, so it stays empty. The
    /// notification modal is requested before the signal is dispatched.
    /// </summary>
    private void ShowNotificationPopup(BuyItemResultCode resultCode, string groupID, string itemID = "")
    {
        string insufficientCurrencyType = string.Empty;
        if (itemID != string.Empty)
        {
            ItemConfigData tempItemConfigData = itemConfigModel.GetItem(itemID);
            if (tempItemConfigData.costs.Count > 0)
            {
                insufficientCurrencyType = tempItemConfigData.costs[0].key;
            }
        }
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.NonMasked), true);
        buyNotificationPopupStarted.Dispatch(resultCode, groupID, insufficientCurrencyType);
    }

    /// <summary>
    /// Fills the shown offer's texts and price ids. Only the branch for the given type runs, and
    /// prices are resolved after all branches.
    /// </summary>
    private void PreparePopupForShow(PromotingType promotingType)
    {
        string currentPurchasePrice = string.Empty;
        string oldPurchasePrice = string.Empty;
        campaignName = promotingType.ToString();

        if (promotingType == PromotingType.SUPERSIZED_STARTER_PACK)
        {

            // The supersized group comes from a parameter, and its properties name the old group
            // to compare against. The loop has no break, so the last matching property wins.
            string tempGroupID = generalParameterConfigModel.GetString("PromotionSupersizedStarterPackGroupID", string.Empty);
            itemGroupData = itemGroupConfigModel.GetConfig(tempGroupID);
            string itemGroupIDToReplace = string.Empty;
            foreach (var genericPropert in itemGroupData.properties)
            {
                if(genericPropert.id == "oldItemGroupIDForPromotion")
                {
                    itemGroupIDToReplace = genericPropert.value;
                }
            }

            ItemGroupConfigData itemGroupOldData = null;
            // Without an old group id, only an error is logged and the old quantity texts keep
            // their previous values.
            if (itemGroupIDToReplace != string.Empty)
            {
                itemGroupOldData = itemGroupConfigModel.GetConfig(itemGroupIDToReplace);
            }
            else
            {
                Debug.LogError("renmedor (infolog) in group " + itemGroupData.id + " is not set oldItemGroupIDForPromotion!!");     
            }


            // Quantities come from the merged, index-sorted items, and the price comes from the
            // first PackCost item.
            searchItems = GetAndSortAllItemsFromGroup(itemGroupData);
            iapConfigIdForPrice = GetIapConfigIdFromItemsInGroup(searchItems);
            for (int i = 0; i < searchItems.Count; i++)
            {
                // "Single Use" items fill the tokens text and "Boost" items fill the coins text.
                // "{0:n0}" adds group separators, e.g. 25000 becomes "25,000 coins" in an English
                // culture. If several items share a category, the last one wins.
                if (searchItems[i].category == "Single Use")
                {
                    supersizedTokensNewQtyText.text = string.Format(supersizedTokensQtySufix, searchItems[i].quantity.ToString());
                }
                    else if (searchItems[i].category == "Boost")
                {
                    supersizedCoinsNewQtyText.text = String.Format("{0:n0}", searchItems[i].quantity) + " " + supersizedCoinsQtySufix;
                }
            }


            searchItems.Clear();
            // The old group's items, or an empty list when it was not found, so the loop below
            // does nothing.
            searchItems = (itemGroupOldData != null) ? GetAndSortAllItemsFromGroup(itemGroupOldData) : new List<ItemConfigData>();
            for (int i = 0; i < searchItems.Count; i++)
            {
                if (searchItems[i].category == "Single Use")
                {
                    supersizedTokensOldQtyText.text = string.Format(supersizedTokensQtySufix, searchItems[i].quantity.ToString());
                }
                else if (searchItems[i].category == "Boost")
                {
                    supersizedCoinsOldQtyText.text = String.Format("{0:n0}", searchItems[i].quantity) + " " + supersizedCoinsQtySufix;
                }
            }
        }
        else if (promotingType == PromotingType.SUPERDISCOUNT)
        {
            // Both the group and the item are looked up with the same parameter value.
            groupID = generalParameterConfigModel.GetString("PromotionSuperdiscountID", string.Empty);
            itemID = generalParameterConfigModel.GetString("PromotionSuperdiscountID", string.Empty);
            itemGroupData = itemGroupConfigModel.GetConfig(groupID);

            itemConfigData = itemConfigModel.GetConfig(itemID);

            // An item without a store id leaves iapConfigIdForPrice as it was.
            if(itemConfigData.iapConfigId != string.Empty)
            {
                iapConfigIdForPrice = itemConfigData.iapConfigId;    
            }

            ItemConfigData itemOldConfigData = null; 
            // Takes the first oldItemIDForPromotion property and stops.
            foreach (GenericPropertyData genericPropert in itemGroupData.properties)
            {
                if (genericPropert.id == "oldItemIDForPromotion")
                {
                    itemOldConfigData = itemConfigModel.GetConfig(genericPropert.value);
                    break;
                }
            }
    
            // The old price id is set only when the old item exists and has a store id.
            if(itemOldConfigData != null && itemOldConfigData.iapConfigId != string.Empty)
            {
                iapConfigIdForOldPrice = itemOldConfigData.iapConfigId;
            }
        }
        else if (promotingType == PromotingType.COSTUMEAVALANCHE)
        {
            // The costume offer reads only a group id; it has no old price.
            groupID = generalParameterConfigModel.GetString("PromotionCostumesGroupID", string.Empty);

            itemGroupData = itemGroupConfigModel.GetConfig(groupID);
            searchItems = GetAndSortAllItemsFromGroup(itemGroupData);
            iapConfigIdForPrice = GetIapConfigIdFromItemsInGroup(searchItems);

        }

        // Fetches the localized price for the current id; the old price is fetched only when its
        // id is non-empty.
        currentPurchasePrice = billingService.GetLocalizedPriceString(iapConfigIdForPrice);
        if(iapConfigIdForOldPrice != string.Empty)
        {
            oldPurchasePrice = billingService.GetLocalizedPriceString(iapConfigIdForOldPrice);
        }

        // Price texts of inactive panels are blanked, so only the shown panel displays a price.
        allCostumesPriceText.text = (promotingType == PromotingType.COSTUMEAVALANCHE) ? currentPurchasePrice : string.Empty;

        supersizedPriceText.text = (promotingType == PromotingType.SUPERSIZED_STARTER_PACK) ? currentPurchasePrice : string.Empty;
        superdiscountPriceText.text = (promotingType == PromotingType.SUPERDISCOUNT) ? currentPurchasePrice : string.Empty;
        superdiscountOldPriceText.text = (promotingType == PromotingType.SUPERDISCOUNT) ? oldPurchasePrice : string.Empty;
    }


    /// <summary>
    /// The merged copies carry no iapConfigId, so the first PackCost item is looked up again in the
    /// config model. Returns empty when the list has no PackCost item.
    /// </summary>
    private string GetIapConfigIdFromItemsInGroup(List<ItemConfigData> searchItems)
    {
        for (int i = 0; i < searchItems.Count; i++)
        {
            if (searchItems[i].itemType == ItemType.PackCost)
            {
                return itemConfigModel.GetConfig(searchItems[i].id).iapConfigId;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Items with the same id are merged by adding their quantities onto the first instance found.
    /// That instance is a copy of the fields read here, so the stored config item is not changed.
    /// </summary>
    private List<ItemConfigData> GetAndSortAllItemsFromGroup(ItemGroupConfigData itemGroupData)
    {
        // Merges by linear search over ids already collected. For example, items A(10), A(5), B
        // give A with quantity 15 and B.
        List<ItemConfigData> localSearchItems = new List<ItemConfigData>();

        foreach (string itemID in itemGroupData.items) 
        {
            var item = itemConfigModel.GetItem(itemID);
            bool contains = false;
            foreach (var searchItem in localSearchItems)
            {
                if(searchItem.id == item.id)
                {
                    searchItem.quantity += item.quantity;
                    contains = true;
                    break;
                }
            }
            if(!contains)
            {
                localSearchItems.Add(new ItemConfigData { id = item.id, index = item.index, category = item.category, itemType = item.itemType, quantity = item.quantity });
            }
        }
        // Orders by index ascending; List.Sort is not stable, so items with equal index have no
        // fixed order.
        localSearchItems.Sort( delegate(ItemConfigData x, ItemConfigData y) 
            {
                if (x.index < y.index)
                {
                    return -1;
                }
                else if (x.index > y.index)
                {
                    return 1;
                }
                return 0;
            }
        );

        return localSearchItems;
    }




    /// <summary>
    /// Exactly one panel is active, matching the type, before its contents are prepared and the in
    /// animation starts.
    /// </summary>
    private void OnPromotingPurchesPopupStarted(PromotingType promotingType)
    {
        supersizedPanel.SetActive(promotingType == PromotingType.SUPERSIZED_STARTER_PACK);
        superdiscountPanel.SetActive(promotingType == PromotingType.SUPERDISCOUNT);
        costumeAvalanchePanel.SetActive(promotingType == PromotingType.COSTUMEAVALANCHE);

        PreparePopupForShow(promotingType);

        anim.SetTrigger("AnimationIn");
    }

    /// <summary>
    /// Clears the stored origin and records the level index from PromotingPurchasingManager. It
    /// then reports a close with the campaign name and closes the modal.
    /// </summary>
    private void OnPromotingPurchesPopupAnimationOutFinished()
    {
        PromotingPurchasingManager.origins = PromotingPurchasingManager.Origin.NONE;
        mapStateModel.AddLevelIndexWherePromotingPurchasingShowed(PromotingPurchasingManager.GetPromotingPurchesLevelIndex);
        analytics.UIInteractionEvent(campaignName, "CLOSE", "POP_UP");
        gameObject.GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// Only a successful purchase plays the out animation; any other result leaves the promotion
    /// open.
    /// </summary>
    private void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {
        //Play out animation, promotion popup will be destroyed after out animation is finished
        if (resultCode == BuyItemResultCode.Success)
        {
            anim.SetTrigger("AnimationOut");
        }
    }

    /// <summary>
    /// Uses the first cost's value and key, or 0 and empty when the item has no costs.
    /// </summary>
    private void AnalyticsTransactionReport(string groupID, string itemID)
    {
        ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);

        int itemCostValue = 0;
        string itemCostCurrency = string.Empty;
        if(itemConfigData.costs.Count > 0)
        { 
            itemCostValue = itemConfigData.costs[0].value;
            itemCostCurrency = itemConfigData.costs[0].key;
        }
        // The item id fills the id, name and reference slots, and the remaining fields are fixed
        // strings.
        analytics.TransactionEvent(
            itemID,
            itemConfigData.quantity, 
            itemID,
            itemConfigData.itemType.ToString(),
            itemCostValue,
            itemCostCurrency,
            "GRIND",
            itemID,
            "PURCHASE"
            );
    }


    #region UI events

    /// <summary>
    /// Only starts the animation; the modal closes in the out-finished handler.
    /// </summary>
    public void OnClickClose()
    {
        anim.SetTrigger("AnimationOut");
    }
    /// <summary>
    /// Buys the configured supersized group; without internet only the no-connection popup is
    /// shown.
    /// </summary>
    public void OnClickBuySupersizedPack()
    {
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            return;
        }

        string groupID = generalParameterConfigModel.GetString("PromotionSupersizedStarterPackGroupID", string.Empty);
        ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig(groupID);
        // On success, the promotion start and end parameters must parse as dates, because
        // DateTime.Parse throws on empty or malformed text.
        storeManager.BuyItemGroup(groupID).Done(
            (BuyItemResult result) =>
                        {
                            if (result.resultCode == BuyItemResultCode.Success)
                            {
                                currencyStateChanged.Dispatch();
                                promotionPurchaseComplete.Dispatch();
                                string start = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime",string.Empty)).ToLongDateString();
                                string end = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime",string.Empty)).ToLongDateString();
                                analytics.SalesPurchaseButton(start, end, "SUPERSIZED_STARTER_PACK",PromotingPurchasingManager.origins.ToString());
                                // The origin is cleared after it is reported, so a later sale is
                                // not attributed to it.
                                PromotingPurchasingManager.origins = PromotingPurchasingManager.Origin.NONE;
                                AnalyticsTransactionReport(groupID, "SupersizedStarterPackCost");
                            }
                            // Runs for every result code; a successful notification in turn leads
                            // to this popup's out animation.
                            ShowNotificationPopup(result.resultCode, groupID);
                        }
            );
    }

    /// <summary>
    /// Buys a single item rather than a group, using the same parameter value as item and group id.
    /// </summary>
    public void OnClickBuySuperdiscount()
    {
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            return;
        }
        string itemID = generalParameterConfigModel.GetString("PromotionSuperdiscountID", string.Empty);
        string groupID = generalParameterConfigModel.GetString("PromotionSuperdiscountID", string.Empty);

        storeManager.BuyItem(itemID).Done(
            (BuyItemResult result) =>
                        {

                            if (result.resultCode == BuyItemResultCode.Success)
                            {
                                currencyStateChanged.Dispatch();
                                promotionPurchaseComplete.Dispatch();
                                string start = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime",string.Empty)).ToLongDateString();
                                string end = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime",string.Empty)).ToLongDateString();
                                analytics.SalesPurchaseButton(start, end, "SUPERDISCOUNT",PromotingPurchasingManager.origins.ToString());
                                PromotingPurchasingManager.origins = PromotingPurchasingManager.Origin.NONE;
                                AnalyticsTransactionReport(groupID, itemID);
                            }
                            ShowNotificationPopup(result.resultCode, groupID);
                        }
            );
    }

    /// <summary>
    /// Buys the costume group from PromotionCostumesGroupID, with the same connectivity check and
    /// success steps as the other offers.
    /// </summary>
    public void OnClickBuyCostumeAvalanche()
    {
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();
            return;
        }

        string groupID = generalParameterConfigModel.GetString("PromotionCostumesGroupID", string.Empty);
        ItemGroupConfigData itemGroupConfigData = itemGroupConfigModel.GetConfig(groupID);
        
        storeManager.BuyItemGroup(groupID).Done(
            (BuyItemResult result) =>
            {
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    currencyStateChanged.Dispatch();
                    promotionPurchaseComplete.Dispatch();
                    string start = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime",string.Empty)).ToLongDateString();
                    string end = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime",string.Empty)).ToLongDateString();
                    analytics.SalesPurchaseButton(start, end, "COSTUMEAVALANCHE",PromotingPurchasingManager.origins.ToString());
                    PromotingPurchasingManager.origins = PromotingPurchasingManager.Origin.NONE;
                    AnalyticsTransactionReport(groupID, "CostumeAvalancheCost");
                }
                ShowNotificationPopup(result.resultCode, groupID);
            }
        );
    }

    #endregion UI events

    //IBackButtonListener
    public void SubscribeToBackButtonEvent() { }
    public void UnSubscribeFromBackButtonEvent() { }
    /// <summary>
    /// Back press closes the offer like the close button and returns true to report that it was
    /// handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        anim.SetTrigger("AnimationOut");
        return true;
    }
}
