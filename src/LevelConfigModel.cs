// The level table (src/Resources/Config/LevelConfigData.json).
using TabTale;

public class LevelConfigModel : ConfigModel<LevelConfigData>
{
    public LevelConfigData GetLevelConfigById(string id)
    {
        // Finds a level's row by its id, through the base GetConfig.
        return GetConfig(id);
    }
}
