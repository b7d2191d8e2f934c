// A row of the collectible table: a collectible reward's images and properties (name, rarity, prize-list visibility).
using System.Collections.Generic;
using TabTale;

public class CollectibleConfigData : IConfigData
{
    public string id;
    public List<AssetData> assets = new List<AssetData>();
    public List<GenericPropertyData> properties = new List<GenericPropertyData>();

    public string GetId()
    {
        return id;
    }
}
