/*
 * Gathers Facebook login checks, a one-time grant of the Facebook connect reward bundle, UI
 * filling for that bundle, and time-window checks for purchase and campaign promotions. Every
 * collaborator is an injected property, so no method works before injection has run. Both the
 * grant and the UI fill find the bundle the same way: the item "FbConnect" in the item config, its
 * itemTypeKey looked up in the reward item config, then each reward element handled by type. The
 * promotion checks parse start and end strings from the general parameters and compare a UTC "now"
 * against them.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using System;

public class GeneralServices 
{
    [Inject]
    public ISocialNetworkService facebookService {
        get;
        set;
    }

    [Inject]
    public SocialStateModel socialStateModel {
        get;
        set;
    }

    [Inject]
    public InventoryStateModel inventoryStateModel {
        get;
        set;
    }

    [Inject]
    public ItemConfigModel itemConfigModel {
        get;
        set;
    }

    [Inject]
    public RewardItemConfigModel rewardItemConfigModel {
        get;
        set;
    }

    [Inject]
    public CurrencyStateModel currencyStateModel {
        get;
        set;
    }

    [Inject]
    public CurrencyStateChanged currencyStateChanged {
        get;
        set;
    }

    [Inject]
    public ItemServices itemServices {
        get;
        set;
    }

    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel {
        get;
        set;
    }

    [Inject]
    public ServerTime serverTime
    {
        get;
        set;
    }

    [Inject]
    public NetworkCheck networkCheck
    {
        get;
        set;
    }

    /// <summary>
    /// True only when logged in and the saved facebookId equals the service's current UserId, so a
    /// login under a different account than the saved one gives false.
    /// </summary>
    public bool FacebookIsLoggedInAndVerified()
    {
        return facebookService.IsLoggedIn && socialStateModel.GetState().facebookId == facebookService.UserId;
    }

    public bool FacebookIsLogged()
    {
        return facebookService.IsLoggedIn;
    }

    /// <summary>
    /// Compares the ids without checking whether the service is logged in.
    /// </summary>
    public bool isFbVerified()
    {
        return (socialStateModel.GetState ().facebookId == facebookService.UserId);
    }

    /// <summary>
    /// Owning the FbConnect item guards the grant, and that item is added before any reward, so a
    /// second call grants nothing.
    /// </summary>
    public void GiveTheFbRewardsToPlayer()
    {
        if(!inventoryStateModel.HasItem("FbConnect"))  
        {
            inventoryStateModel.IncreaseQuantity("FbConnect", 1);
            inventoryStateModel.SetItemInUse("FbConnect");

            ItemConfigData fbConnectItem = itemConfigModel.GetItem("FbConnect");

            RewardItemConfigData rewardOfFbConnected = rewardItemConfigModel.GetItemById(fbConnectItem.itemTypeKey);
            // Only SOFT currency rewards are credited, and other currency keys are skipped.
            // Enum.Parse throws if a key is not a Currency name.
            foreach (GameElementData itemToGet in rewardOfFbConnected.rewards)
            {
                if (itemToGet.type == GameElementType.Currency)
                {
                    Currency gameElementConverted = (Currency)Enum.Parse(typeof(Currency), itemToGet.key);

                    if (gameElementConverted == Currency.SOFT)
                    {
                        currencyStateModel.IncreaseCurrency(Currency.SOFT, itemToGet.value);
                    }
                }
                else if (itemToGet.type == GameElementType.Item)
                {

                    ItemConfigData rewardItemToGives = itemConfigModel.GetItem(itemToGet.key);
                    // A costume is granted only if not already owned, so its quantity never goes
                    // above what one grant gives. Other items always stack.
                    if(rewardItemToGives.category == "Costumes")
                    {
                        if(!inventoryStateModel.HasItem(itemToGet.key))
                        {
                            inventoryStateModel.IncreaseQuantity(itemToGet.key, itemToGet.value);
                        }
                    }
                    else
                    {
                        inventoryStateModel.IncreaseQuantity(itemToGet.key, itemToGet.value);
                    }

                }           
            }
            // Dispatched once after the loop, even if no currency changed.
            currencyStateChanged.Dispatch();
        }

    }

    /// <summary>
    /// The two trailing string arguments name the item properties that hold the art to show, so
    /// each screen can pick its own images from the same bundle. A field is written only when the
    /// bundle has a matching reward, otherwise it keeps its old content.
    /// </summary>
    public void SetFbRewardsOnPromptScreen(Text rewardSoftCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText 
        , GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText, string costumeImageName = "promptImage" , string singleUseImg = "image")
    {
        ItemConfigData fbConnectItem = itemConfigModel.GetItem("FbConnect");

        RewardItemConfigData rewardOfFbConnected = rewardItemConfigModel.GetItemById(fbConnectItem.itemTypeKey);
        foreach (GameElementData itemToGet in rewardOfFbConnected.rewards)
        {
            if (itemToGet.type == GameElementType.Currency)
            {
                Currency gameElementConverted = (Currency)Enum.Parse(typeof(Currency), itemToGet.key);

                if (gameElementConverted == Currency.SOFT)
                {
                    // PadLeft gives at least two digits: value 5 shows "x05", and 120 shows
                    // "x120".
                    rewardSoftCurrencyNumberText.text = "x" + itemToGet.value.ToString().PadLeft(2, '0');
                }
            }
            else if (itemToGet.type == GameElementType.Item)
            {
                ItemConfigData rewardItemToGives = itemConfigModel.GetItem(itemToGet.key);
                if (rewardItemToGives.category == "Single Use")
                {
                    itemServices.SetImageOnItemHolder(rewardTokenImgHolder ,itemServices.GetPropertyFromItemDataById(rewardItemToGives, singleUseImg) );
                    // Unlike the soft currency count, this count is not padded, so 5 shows "x5".
                    rewardTokenNumberText.text = "x" + itemToGet.value.ToString();
                }
                else if(rewardItemToGives.category == "Costumes")
                {
                    itemServices.SetImageOnItemHolder(rewardUnlockItemImageHolder ,itemServices.GetPropertyFromItemDataById(rewardItemToGives, costumeImageName) );
                    // The title property is a localization key, turned into display text by
                    // GameLocalization.
                    rewardUnlockItemText.text = GameLocalization.Get(itemServices.GetPropertyFromItemDataById(rewardItemToGives,"title"));
                }
            }
        }
    }

    public  void SetFbRewardsOnNotconnectedPart(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText,
                                               GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
    {
        // Same fill as the prompt screen, but the art comes from the notConnectedImage and
        // notConnectedSummonTom properties.
        SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText , rewardUnlockItemImageHolder, rewardUnlockItemText, "notConnectedImage" , "notConnectedSummonTom");
    }

    public void SetFbRewardsInShopItem(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText,
                                                GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
    {
        // Same fill, with the art taken from the shop-specific costume and summon image
        // properties.
        SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText , rewardUnlockItemImageHolder, rewardUnlockItemText, "shopFbRewardItemCostumImage" , "shopFbRewardItemSummonImage");
    }

    public bool IsPurchasePromotionActive()
    {
        // The default is string.Empty, so a missing parameter makes DateTime.Parse throw instead
        // of returning false.
        DateTime PurchasePromotionStartTime = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseStartTime", string.Empty));
        DateTime PurchasePromotionEndTime = DateTime.Parse(generalParametersConfigModel.GetString("PromotingPurchaseEndTime", string.Empty));

        // Server-provided time converted to UTC. DateTime.CompareTo compares ticks and ignores
        // Kind, so the parsed bounds are read as if they were UTC.
        DateTime now = serverTime.GetLocalTime().ToUniversalTime();

        // Both bounds are exclusive: a "now" exactly equal to the start or the end gives false.
        if (now.CompareTo(PurchasePromotionStartTime) > 0 
        && now.CompareTo(PurchasePromotionEndTime) < 0)
        {
            return true;
        } 
        else
        {
            return false;
        }
    }

    /// <summary>
    /// With checkNetwork false, an offline device still gets an answer, based on its own date.
    /// </summary>
    public bool IsCampaignPromotionActive(bool checkNetwork = true)
    {
        if (checkNetwork && !networkCheck.HasInternetConnection())
        {
            return false;
        }

        DateTime CampaignPromotionStartTime = DateTime.Parse(generalParametersConfigModel.GetString("CampaignStartDataTime", string.Empty));
        DateTime CampaignPromotionEndTime = DateTime.Parse(generalParametersConfigModel.GetString("CampaignEndDataTime", string.Empty));

        DateTime now;
        // Offline, DateTime.Today is local midnight converted to UTC, so the time of day is
        // dropped and only the date counts.
        if (networkCheck.HasInternetConnection())
        {
            now = serverTime.GetLocalTime().ToUniversalTime();
        } 
        else
        {
            now = DateTime.Today.ToUniversalTime();
        }

        // Exclusive bounds here too: a campaign starting at 00:00 is not active offline on its
        // first day, because midnight equals the start.
        if (now.CompareTo(CampaignPromotionStartTime) > 0
            && now.CompareTo(CampaignPromotionEndTime) < 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
