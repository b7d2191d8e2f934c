// Replacement for the publisher SDK's item table (src/Resources/Config/ItemConfigData.json): what the shop
// sells and the inventory holds, with costs, restrictions, properties and assets.
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public enum ItemType
    {
        Currency,
        PackCost,
        Reward
    }

    public enum ItemAssetType
    {
        Image
    }

    public enum PropertyType
    {
        Image
    }

    public class AssetData
    {
        public string id = "";
        public ItemAssetType assetType;
        public string value = "";
    }

    public class GenericPropertyData
    {
        public string id = "";
        public PropertyType type;
        public string value = "";
    }

    public class ItemConfigData : IConfigData
    {
        public string id = "";
        public string name = "";
        public int index;
        public string category = "";
        // Currency items whose type key is a currency (SOFT, HARD) grant that currency when bought or won.
        public ItemType itemType;
        public string itemTypeKey = "";
        public int quantity = 1;
        // An in-app purchase id; empty or "EMPTY" for items paid with their costs.
        public string iapConfigId = "";
        public List<GameElementData> costs = new List<GameElementData>();
        public List<GameElementData> restrictions = new List<GameElementData>();
        public List<GenericPropertyData> properties = new List<GenericPropertyData>();
        public List<AssetData> assets = new List<AssetData>();

        public string GetId()
        {
            return id;
        }
    }

    public class ItemConfigModel : ConfigModel<ItemConfigData>
    {
        public ItemConfigData GetItem(string id)
        {
            return GetConfig(id);
        }

        public List<ItemConfigData> GetAllItems()
        {
            return GetAllConfigs();
        }

        public AssetData GetAsset(string id, string assetId)
        {
            ItemConfigData item = GetConfig(id);
            return item == null ? null : item.assets.FirstOrDefault(a => a.id == assetId);
        }

        public List<GenericPropertyData> GetProperties(string id)
        {
            ItemConfigData item = GetConfig(id);
            return item == null ? new List<GenericPropertyData>() : item.properties;
        }

        public List<GameElementData> GetRestrictions(string id)
        {
            ItemConfigData item = GetConfig(id);
            return item == null ? new List<GameElementData>() : item.restrictions;
        }

        public string GetItemTypeKey(string id)
        {
            ItemConfigData item = GetConfig(id);
            return item == null ? "" : item.itemTypeKey;
        }

        public int GetQuantity(string id)
        {
            ItemConfigData item = GetConfig(id);
            return item == null ? 0 : item.quantity;
        }
    }
}
