// Replacement for the publisher SDK's item group table (src/Resources/Config/ItemGroupConfigData.json): the
// shop's entries, each a list of item ids (the levels of an upgrade, or the contents of a pack).
using System.Collections.Generic;

namespace TabTale
{
    public enum GroupType
    {
        SINGLE,
        PACK
    }

    public class ItemGroupConfigData : IConfigData
    {
        public string id = "";
        public string name = "";
        public int index;
        public string category = "";
        public GroupType type;
        public List<string> items = new List<string>();
        public List<GenericPropertyData> properties = new List<GenericPropertyData>();
        public List<AssetData> assets = new List<AssetData>();

        public string GetId()
        {
            return id;
        }
    }

    public class ItemGroupConfigModel : ConfigModel<ItemGroupConfigData>
    {
        public List<ItemGroupConfigData> GetAllGroups()
        {
            return new List<ItemGroupConfigData>(GetAllConfigs());
        }

        public ItemGroupConfigData GetGroup(string id)
        {
            return GetConfig(id);
        }
    }
}
