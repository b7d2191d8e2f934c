// The collectible table (src/Resources/Config/CollectibleConfigData.json).
using System.Collections.Generic;
using TabTale;

public class CollectibleConfigModel : ConfigModel<CollectibleConfigData>
{
    /// <summary>
    /// Looks the row up by id through GetConfig and gives back that row's assets list.
    /// </summary>
    public List<AssetData> GetAssets(string id)
    {
        return GetConfig(id).assets;
    }

    public List<GenericPropertyData> GetProperies(string id)
    {
        return GetConfig(id).properties;
    }
}
