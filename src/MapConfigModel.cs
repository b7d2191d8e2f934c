// The map table (src/Resources/Config/MapConfigData.json); the game reads the "Default" map.
using TabTale;

public class MapConfigModel : ConfigModel<MapConfigData>
{
    public MapConfigData GetMapConfigById(string id)
    {
        return GetConfig(id);
    }
}
