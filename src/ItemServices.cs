/*
 * Shop and inventory logic over item groups from configuration. After injection it unlocks
 * start-up groups and grants their costume or dance items. An upgradeable group's level comes from
 * how many of its items the inventory holds, and that level decides which item a shop slot shows
 * or sells. On upgrade the in-use item is swapped. Init must locate the scene's image holder
 * before SetImageOnItemHolder is used. Groups reach their items only through the item ids listed
 * in each group.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections.Generic;
using System;
using strange.extensions.context.api;

public class ItemServices
{
    /// <summary>
    /// Found by Init in the Map scene and read by SetImageOnItemHolder while that scene is loaded.
    /// </summary>
    public MapImagesHolder mapImagesHolder;
    /// <summary>
    /// Found by Init in the Game scene and read by SetImageOnItemHolder in any scene other than
    /// Map.
    /// </summary>
    public LevelImagesHolder levelImagesHolder;

    [Inject]
    public ItemConfigModel itemConfigModel { set; get; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { set; get; }

    [Inject]
    public InventoryStateModel inventoryStateModel { set; get; }

    [Inject]
    public MapStateModel mapStateModel { set; get; }

    [Inject]
    public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { set; get; }

    [Inject]
    public CurrencyStateModel currencyStateModel { set; get; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { set; get; }

    [Inject]
    public CollectibleConfigModel collectibleConfigModel { set; get; }
    
    [Inject]
    public ISocialNetworkService facebookService { set; get; }

    [Inject]
    public SocialStateModel socialStateModel { set; get; }

    [Inject]
    public IAPConfigModel iapConfigModel { set; get; }

    /// <summary>
    /// Runs once after injection. A group is unlocked when any of its properties has id
    /// unlockOnStart, and for Costumes and Dances groups each listed item the inventory lacks is
    /// added with quantity 1 and marked in use.
    /// </summary>
    [PostConstruct]
    public void UnlockDefaultShopItems()
    {
        List<ItemGroupConfigData> allShopItemGroups = itemGroupConfigModel.GetAllGroups();

        foreach(ItemGroupConfigData igcD in allShopItemGroups)
        {
            foreach(GenericPropertyData gpD in igcD.properties)
            {
                // Groups that are already unlocked are skipped rather than added again.
                if(gpD.id == "unlockOnStart" && !mapStateModel.ItemIsUnlocked(igcD.id))
                    mapStateModel.AddToUnlocked(igcD.id);

                if (igcD.category == "Costumes" || igcD.category == "Dances")
                {
                    if(gpD.id == "unlockOnStart")
                    {
                        foreach(string _iD in igcD.items)
                        {
                            // Items already owned are left untouched, so running this again does
                            // not raise their quantities.
                            if (!inventoryStateModel.HasItem(_iD))
                            {
                                inventoryStateModel.IncreaseQuantity(_iD, 1);
                                inventoryStateModel.SetItemInUse(_iD);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up the holder for the current scene by GameObject name, only when it is not cached
    /// yet; in any scene other than Map or Game neither field is set.
    /// </summary>
    public void Init()
    {
        if (mapImagesHolder == null && Application.loadedLevelName == "Map")
        {
            GameObject imagesHolder = GameObject.Find("MapImagesHolder");

            if (imagesHolder != null)
            {
                mapImagesHolder = imagesHolder.GetComponent<MapImagesHolder>();
            }
        }
        else
        {
            if (levelImagesHolder == null && Application.loadedLevelName == "Game")
            {
                GameObject imagesHolder = GameObject.Find("LevelImagesHolder");

                if (imagesHolder != null)
                {
                    levelImagesHolder = imagesHolder.GetComponent<LevelImagesHolder>();
                }
            }
        }
    }

    /// <summary>
    /// Level is the count of the group's items that the inventory holds, e.g. 2 of 3 owned gives 2;
    /// a group that is not upgradeable reports 0.
    /// </summary>
    public int GetLevelOfItem(ItemGroupConfigData groupData)
    {
        int level = 0;

        if (isUpgradebale(groupData))
        {
            foreach (string itemID in groupData.items)
            {
                if (inventoryStateModel.HasItem(itemID))
                {
                    level++;
                }
            }
        }
        
        return level;
    }

    /// <summary>
    /// If several owned items are in use, the last one in the group's list wins; null when none is,
    /// or when the group is not upgradeable.
    /// </summary>
    public ItemConfigData GetInUsePower(ItemGroupConfigData groupData)
    {
        ItemConfigData inUseItem = null;

        if (isUpgradebale(groupData))
        {
            foreach (string itemID in groupData.items)
            {
                if (inventoryStateModel.HasItem(itemID) && inventoryStateModel.ItemInUse(itemID))
                {
                    inUseItem = itemConfigModel.GetItem(itemID);
                }
            }
        }

        return inUseItem;
    }

    /// <summary>
    /// A group counts as upgradeable when any property has id upgradeable; the property value is
    /// not read.
    /// </summary>
    public bool isUpgradebale(ItemGroupConfigData groupData)
    {
        bool isUpgradeable = false;

        foreach (GenericPropertyData gpD in groupData.properties)
        {
            if (gpD.id == "upgradeable")
            {
                return true;
            }
        }
        
        return isUpgradeable;
    }

    /// <summary>
    /// True only when every listed item is owned, e.g. a group of 3 items at level 3.
    /// </summary>
    public bool isMaxLevelReached(ItemGroupConfigData groupData)
    {
        if(isUpgradebale(groupData) && groupData.items.Count == GetLevelOfItem(groupData))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves an image found in the scene's holder under holder and resets its local position and
    /// scale. A null holder or empty name is logged and nothing happens. The Map scene reads
    /// mapImagesHolder and every other scene reads levelImagesHolder, so Init must have cached the
    /// matching one.
    /// </summary>
    public void SetImageOnItemHolder(GameObject holder, string imageName)
    {
        if(holder == null)
        {
            Debug.LogError("holder = null in SetImageOnItemHolder");
            return;
        }

        if(imageName == string.Empty)
        {
            Debug.LogError("imageName = string.Empty in SetImageOnItemHolder");
            return;
        }

        Image _shopImage = null;

        if (Application.loadedLevelName == "Map")
        {
            _shopImage = mapImagesHolder.FindShopImageByName(imageName);
        }
        else
        {
            _shopImage = levelImagesHolder.FindShopImageByName(imageName);
        }

        if (_shopImage != null)
        {
            _shopImage.transform.parent = holder.transform;
            _shopImage.transform.localPosition = Vector3.zero;
            _shopImage.transform.localScale = Vector3.one;
        }
        else
        {
            Debug.LogError("Item image have a wrong name in editor! Is not found in MapImagesHolder or LevelImagesHolder! (" + imageName + ")");
        }
    }

    /// <summary>
    /// Instantiates a fresh copy of prefab under holder; scale is applied on x and y while z stays
    /// 1.
    /// </summary>
    public void SetImageDuplicateOnItemHolder(GameObject holder, GameObject prefab, float scale = 1)
    {
        GameObject duplicateObj = GameObject.Instantiate(prefab);
        duplicateObj.transform.parent = holder.transform;
        duplicateObj.transform.localPosition = Vector3.zero;
        duplicateObj.transform.localScale = new Vector3(scale, scale, 1);
    }

    /// <summary>
    /// Resolves each listed id through the item config and sorts by index. sortFactor flips the
    /// comparison, so ASC yields indexes 1,2,3 and DESC 3,2,1. List.Sort is not stable, so items
    /// with equal index may come back in either order.
    /// </summary>
    public List<ItemConfigData> GetSortedListItem(ItemGroupConfigData groupData, SortOrder order = SortOrder.ASC)
    {
        List<ItemConfigData> sortedItems = new List<ItemConfigData>();

        foreach (string itemID in groupData.items)
        {
            ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
            sortedItems.Add(itemConfigData);
        }

        int sortFactor = 1;
        
        if (order == SortOrder.DESC)
        {
            sortFactor = -1;
        }

        sortedItems.Sort(delegate (ItemConfigData x, ItemConfigData y)
        {
            if (x.index < y.index) return -sortFactor;
            else if (x.index > y.index) return sortFactor;
            else return 0;
        });

        return sortedItems;
    }

    /// <summary>
    /// For an upgradeable group this is the lowest-index item not yet owned. For any other group
    /// the loop keeps overwriting res, so it ends as the highest-index item.
    /// </summary>
    public ItemConfigData GetItemForRefreshOrUnlock(ItemGroupConfigData groupData)
    {
        List<ItemConfigData> sortedItems = GetSortedListItem(groupData);

        bool isUpgradeable = isUpgradebale(groupData);

        ItemConfigData res = null;

        foreach (ItemConfigData itemData in sortedItems)
        {
            if (isUpgradeable)
            {
                if (!inventoryStateModel.HasItem(itemData.id))
                {
                    res = itemData;
                    break;
                }
            }
            else
            {
                res = itemData;
            }
        }

        if (isUpgradeable && res == null)
        {
            // Reached when every item of an upgradeable group is owned, giving the highest-index
            // item; an empty group throws here.
            res = sortedItems[sortedItems.Count - 1];
        }

        return res;
    }

    /// <summary>
    /// Picks the item to show. A plain group gives its lowest-index item. An upgradeable group
    /// gives the item at position level in sorted order, e.g. level 1 of 3 shows the second item
    /// and level 3 of 3 stays on the third.
    /// </summary>
    public ItemConfigData GetItemForPopulate(ItemGroupConfigData groupData)
    {
        List<ItemConfigData> sortedItems = GetSortedListItem(groupData);

        bool isUpgradeable = isUpgradebale(groupData);

        ItemConfigData res = null;

        if (!isUpgradeable)
        {
            res = sortedItems[0];
        }
        else
        {
            int itemLevel = GetLevelOfItem(groupData);

            if (itemLevel < groupData.items.Count)
            {
                res = sortedItems[itemLevel];
            }
            else
            {
                res = sortedItems[itemLevel - 1];
            }
        }

        // Falls back to GetItemForRefreshOrUnlock when the sorted list holds a null entry at the
        // chosen position.
        if (isUpgradeable && res == null)
        {
            res = GetItemForRefreshOrUnlock(groupData);
        }

        return res;
    }

    /// <summary>
    /// Same index comparison as GetSortedListItem, applied in place to the caller's list.
    /// </summary>
    public void SortGroupListItems(List<ItemGroupConfigData> groupConfigDataList, SortOrder order = SortOrder.ASC)
    {
        int sortFactor = 1;

        if (order == SortOrder.DESC)
        {
            sortFactor = -1;
        }

        groupConfigDataList.Sort(delegate (ItemGroupConfigData x, ItemGroupConfigData y)
        {
            if (x.index < y.index) return -sortFactor;
            else if (x.index > y.index) return sortFactor;
            else return 0;
        });
    }

    public enum SortOrder
    {
        ASC,
        DESC
    }

    /// <summary>
    /// For an upgradeable group, marks every other owned, in-use item as unused. Then it adds
    /// itemData.quantity of the new item and marks it in use. Returns true only when the inventory
    /// calls reported success; when nothing needed unmarking, that step counts as success.
    /// </summary>
    public bool UpgradeToNextLevel(ItemGroupConfigData groupData, ItemConfigData itemData)
    {
        bool res0 = false;
        bool res1 = false;
        bool res2 = false;
        bool itemUpgrade = false;

        if (isUpgradebale(groupData))
        {
            foreach (string itemID in groupData.items)
            {
                if (itemID != itemData.id)
                {
                    if (inventoryStateModel.HasItem(itemID) && inventoryStateModel.ItemInUse(itemID))
                    {
                        // With several items unmarked, only the last SetItemUnUsed result is kept
                        // in res0.
                        res0 = inventoryStateModel.SetItemUnUsed(itemID);
                        itemUpgrade = true; //upgrade
                    }
                }
            }
        }

        res1 = inventoryStateModel.IncreaseQuantity(itemData.id, itemData.quantity);
        res2 = inventoryStateModel.SetItemInUse(itemData.id);

        if (!itemUpgrade)
        {
            res0 = true; //not upgrade!
        }
        
        return (res0 && res1 && res2);
    }

    /// <summary>
    /// Returns 0 when the inventory has no entry for the id.
    /// </summary>
    public int GetQuantityForItem(string itemID)
    {
        int _quantity = 0;
        ItemData _itemData = inventoryStateModel.GetItem(itemID);

        if(_itemData != null)
        {
            _quantity = _itemData.quantity;
        }
        else
        {
            _quantity = 0;
        }
        
        return _quantity;
    }

    public bool SpendSummonTom()
    {
        return inventoryStateModel.DecreaseQuantity("SummonTom", 1);
    }

    public bool AddSummonTom(int num = 1)
    {
        return inventoryStateModel.IncreaseQuantity("SummonTom", num);
    }

    /// <summary>
    /// Tops the SummonTom count up to 3, e.g. holding 1 adds 2; at 3 or more nothing changes.
    /// </summary>
    public void AddTomTokensForTutorial()
    {
        int q = GetQuantityForItem("SummonTom");

        if(q < 3)
        {
            int adding = 3 - q;
            inventoryStateModel.IncreaseQuantity("SummonTom", adding);
        }
    }

    /// <summary>
    /// Only Reward items are searched; with several url properties the last one wins, and an empty
    /// string means none was found.
    /// </summary>
    public string GetUrlForFreeItem(ItemConfigData itemData)
    {
        string urlString = string.Empty;

        if(itemData.itemType == ItemType.Reward)
        {
            foreach(GenericPropertyData gE in itemData.properties)
            {
                if(gE.id == "url")
                {
                    urlString = gE.value;
                }
            }
        }

        return urlString;
    }

    /// <summary>
    /// The last asset with id rewardImage wins; an empty string means none exists.
    /// </summary>
    public string GetCollectibleRewardImage(string collectibleID)
    {
        string res = string.Empty;

        CollectibleConfigData collectibleD = collectibleConfigModel.GetConfig(collectibleID);

        foreach(AssetData aD in collectibleD.assets)
        {
            if(aD.id == "rewardImage")
            {
                res = aD.value;
            }
        }

        return res;
    }

    /// <summary>
    /// Grants FbConnect once with quantity 1 and marks it in use, then reports whether it is both
    /// owned and in use; repeat calls do not raise the quantity.
    /// </summary>
    public bool SetFbConnected()
    {
        if (!inventoryStateModel.HasItem("FbConnect"))
        {
            inventoryStateModel.IncreaseQuantity("FbConnect", 1);
            inventoryStateModel.SetItemInUse("FbConnect");
        }

        return (inventoryStateModel.HasItem("FbConnect") && inventoryStateModel.ItemInUse("FbConnect"));
    }

    /// <summary>
    /// Scans every item of every group for an FbConnect restriction; an item listed in two groups,
    /// or carrying two such restrictions, is added more than once.
    /// </summary>
    public List<ItemConfigData> GetAllItemsWithFbConnectedRestriction()
    {
        List<ItemConfigData> allItems = new List<ItemConfigData>();
        allItems.Clear();

        List<ItemGroupConfigData> allItemsGroupList = itemGroupConfigModel.GetAllGroups();

        foreach (ItemGroupConfigData iGCD in allItemsGroupList)
        {
            foreach (string _itemID in iGCD.items)
            {
                ItemConfigData itemConfigData = itemConfigModel.GetItem(_itemID);

                foreach (GameElementData gD in itemConfigData.restrictions)
                {
                    if (gD.key == "FbConnect")
                    {
                        allItems.Add(itemConfigData);
                    }
                }
            }
        }

        return allItems;
    }

    /// <summary>
    /// Reads restrictions through the item config by id rather than from itemData itself, and stops
    /// at the first FbConnect key.
    /// </summary>
    public bool HasFbConnectedRestriction(ItemConfigData itemData)
    {
        bool res = false;

        foreach (GameElementData gED in itemConfigModel.GetRestrictions(itemData.id))
        {
            if (gED.key == "FbConnect")
            {
                res = true;
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// The first property with a matching id wins; an empty string is returned when none matches.
    /// </summary>
    public string GetPropertyFromItemGroupDataById(ItemGroupConfigData groupData, string propertyID)
    {
        foreach (GenericPropertyData gpD in groupData.properties)
        {
            if (gpD.id == propertyID)
            {
                return gpD.value;
            }
        }

        return string.Empty;
    }

    public string GetPropertyFromItemDataById(ItemConfigData itemData, string propertyID)
    {
        foreach (GenericPropertyData gpD in itemData.properties)
        {
            if (gpD.id == propertyID)
            {
                return gpD.value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the first matching asset of type Image. A matching asset of another type is logged
    /// and the search goes on, so a later Image asset with the same id can still be returned.
    /// </summary>
    public string GetAssetFromItemGroupDataById(ItemGroupConfigData groupData, string assetID)
    {
        foreach (AssetData aD in groupData.assets)
        {
            if (aD.id == assetID)
            {
                if(aD.assetType == ItemAssetType.Image)
                {
                    return aD.value;
                }
                else
                {
                    Debug.LogError("Unlock image in unlocked popup have a wrong type in editor! Check in group item editor for id: " + groupData.id + " - " + assetID);
                }
            }
        }

        return string.Empty;
    }

    public string GetAssetFromItemDataById(ItemConfigData itemData, string assetID)
    {
        foreach (AssetData aD in itemData.assets)
        {
            if (aD.id == assetID)
            {
                if (aD.assetType == ItemAssetType.Image)
                {
                    return aD.value;
                }
                else
                {
                    Debug.LogError("Unlock image in unlocked popup have a wrong type in editor! Check in item editor for id: " + itemData.id + " - " + assetID);
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Only the presence of a forPromotionDisabled property counts; its value is ignored.
    /// </summary>
    public bool isTemporarilyDisabled(ItemGroupConfigData groupData)
    {
        for(int i = 0; i < groupData.properties.Count; i++)
        {
            if(groupData.properties[i].id == "forPromotionDisabled")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts Costumes items across the whole item config and compares that with how many are
    /// owned; with no costumes at all it returns true.
    /// </summary>
    public bool HasAllCostumesInInventory()
    {
        int allCostumesNum = 0;
        int allCostumesHasNum = 0;

        List<ItemConfigData> allItems = itemConfigModel.GetAllItems();

        foreach (ItemConfigData itemD in allItems)
        {
            if(itemD.category == "Costumes")
            {
                allCostumesNum++;

                if (inventoryStateModel.HasItem(itemD.id))
                {
                    allCostumesHasNum++;
                }
            }
        }

        if(allCostumesNum == allCostumesHasNum)
        {
            return true;
        }

        return false;
    }
}
