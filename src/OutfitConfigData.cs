// A row of the outfit table: the item that is the outfit and the effects it has while worn.
using System.Collections.Generic;
using TabTale;

public class OutfitConfigData : IConfigData
{
    public string id;
    public string itemConfigId;
    public List<OutfitEffect> effects = new List<OutfitEffect>();

    public string GetId()
    {
        return id;
    }
}
