// The outfit table (src/Resources/Config/OutfitConfigData.json).
using System.Collections.Generic;
using TabTale;

public class OutfitConfigModel : ConfigModel<OutfitConfigData>
{
    /// <summary>
    /// Gives every row of the outfit table, through the base model's GetAllConfigs.
    /// </summary>
    public List<OutfitConfigData> GetAllOutfitConfigs()
    {
        return GetAllConfigs();
    }
}
